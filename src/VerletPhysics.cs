/*
 * Steps a 2D mass-spring system by Verlet integration and writes it as quads into shared mesh
 * buffers. Points store their current and previous positions, so velocity is their difference and
 * never stored. Simulation owns the point and spring lists and fixes the order of each step:
 * advance every point, reset spring tension, then relax every spring for several iterations.
 * Drawing is separate from physics: only objects added with shouldDraw go into drawables, and each
 * one appends four vertices and six indices after whatever the buffers already hold.
 */
using UnityEngine;


// A modest attempt at a framerate independent Verlet physics engine

public class VerletPhysics
{
    public interface IDrawable
    {
        void Draw(BetterList<Vector3> vertices, BetterList<Vector3> normals, BetterList<Vector2> uvs,
            BetterList<Color> colors, BetterList<int> indices);
    }

    // Stick
    // Joins physics points together
    public class Spring : IDrawable
    {
        /// <summary>
        /// Fraction of the length error corrected in one solve; 1 corrects it fully, smaller values
        /// give a softer spring.
        /// </summary>
        public float Elasticity { get; set; }
        public float RestLength { get; set; }
        /// <summary>
        /// Accumulated only by Solve_correct and zeroed by Reset at the start of each simulation
        /// step.
        /// </summary>
        public float Tension { get; set; }

        // The points on either end
        public Point A { get; set; }

        public Point B { get; set; }


        public Spring()
        {
            Elasticity = 1.0f;
        }

        /// <summary>
        /// The rest length is the distance at the time of the call, so points must already be
        /// placed before SetPoints.
        /// </summary>
        public void CalculateRestLength()
        {
            Vector3 d = B.Position - A.Position;
            RestLength = d.magnitude;
        }


        public void Draw(BetterList<Vector3> vertices, BetterList<Vector3> normals, BetterList<Vector2> uvs,
            BetterList<Color> colors, BetterList<int> indices)
        {
            // Index of the first vertex this call adds, so the indices below point into the shared
            // buffer and not from zero.
            int offset = vertices.size;
            // Converting to Vector2 drops z; perp is direction turned by 90 degrees, and w offsets
            // each side by 0.1, so the strip is 0.2 wide.
            Vector2 direction = B.Position - A.Position;
            direction.Normalize();
            Vector2 perp = new Vector2(-direction.y, direction.x);

            float w = 0.1f;
            vertices.Add(new Vector3(A.Position.x + perp.x * w, A.Position.y + perp.y * w, 0));
            vertices.Add(new Vector3(B.Position.x + perp.x * w, B.Position.y + perp.y * w, 0));
            vertices.Add(new Vector3(B.Position.x - perp.x * w, B.Position.y - perp.y * w, 0));
            vertices.Add(new Vector3(A.Position.x - perp.x * w, A.Position.y - perp.y * w, 0));

            normals.Add(new Vector3(0, 0, -1));
            normals.Add(new Vector3(0, 0, -1));
            normals.Add(new Vector3(0, 0, -1));
            normals.Add(new Vector3(0, 0, -1));

            uvs.Add(new Vector2(0, 0));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(0, 1));

            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);

            indices.Add(offset); // topleft
            indices.Add(offset + 1); // topright
            indices.Add(offset + 2); // bottomright

            indices.Add(offset); // topleft
            indices.Add(offset + 2); // bottomright
            indices.Add(offset + 3); // bottomleft
        }


        public void Reset()
        {
            Tension = 0;
        }


        public void SetPoints(Point a, Point b)
        {
            A = a;
            B = b;
            CalculateRestLength();
        }

        /// <summary>
        /// Each enabled endpoint moves half the weighted length error along the spring, and mass is
        /// ignored. Example: RestLength 2, current length 3, Elasticity 1 gives e = 0.5, so A moves
        /// 0.5 toward B and B moves 0.5 toward A, and the length returns to 2. If one end is
        /// disabled, only half the error is removed in this pass.
        /// </summary>
        public void Solve()
        {
            Vector3 dist = new Vector3();
            dist.x = B.Position.x - A.Position.x;
            dist.y = B.Position.y - A.Position.y;
            dist.z = B.Position.z - A.Position.z;

            float m = dist.magnitude;
            float invm = 1.0f / m;

            dist.x *= invm;
            dist.y *= invm;
            dist.z *= invm;

            float e = (m - RestLength)*Elasticity*0.5f;

            if (A.Enabled)
            {
                A.Position.x += dist.x*e;
                A.Position.y += dist.y*e;
                A.Position.z += dist.z*e;
            }
            if (B.Enabled)
            {
                B.Position.x -= dist.x*e;
                B.Position.y -= dist.y*e;
                B.Position.z -= dist.z*e;
            }
        }

        public void Solve_correct()
        {
            Vector3 dist = B.Position - A.Position;

            float m = dist.magnitude;
            float invm = 1.0f/m;
            dist.x *= invm;
            dist.y *= invm;
            dist.z *= invm;

            // The full error is shared by mass, and each point moves by the other's share.
            // Example: A.Mass 1 and B.Mass 3 give rA 0.25 and rB 0.75, so for delta 1 A moves 0.75
            // and B moves 0.25; the heavier point moves less.
            float totalMass = A.Mass + B.Mass;
            float rA = A.Mass/totalMass;
            float rB = 1.0f - rA;

            float delta = (m - RestLength)*Elasticity;
            Tension += delta;

            if (A.Enabled)
            {
                A.Position += dist*delta*rB;
            }
            if (B.Enabled)
            {
                B.Position -= dist*delta*rA;
            }
        }
    }


    public class Simulation
    {
        // vertices
        public BetterList<Point> points = new BetterList<Point>();
        public BetterList<Spring> springs = new BetterList<Spring>();

        /// <summary>
        /// Separate from points and springs so hidden constraints can still be simulated;
        /// RemovePoint and RemoveSpring clear both lists so nothing removed is drawn.
        /// </summary>
        public BetterList<IDrawable> drawables = new BetterList<IDrawable>();


        public void AddPoint(Point point, bool shouldDraw)
        {
            points.Add(point);
            if (shouldDraw)
            {
                drawables.Add(point);
            }
        }

        public void AddSpring(Spring spring, bool shouldDraw)
        {
            springs.Add(spring);
            if (shouldDraw)
            {
                drawables.Add(spring);
            }
        }

        public void Clear()
        {
            points.Clear();
            springs.Clear();
            drawables.Clear();
        }

        /// <summary>
        /// size is a half-extent, so corners sit at center plus or minus size, and center.z is
        /// dropped by the Vector2. Four edge springs plus one diagonal between B and D keep the box
        /// from shearing, with rest lengths taken from this starting shape.
        /// </summary>
        public void CreateBox(Vector3 center, Vector2 size)
        {
            // NOTE: points should be passed to the internal springs by reference
            var pA = new Point();
            pA.Move(new Vector2(center.x - size.x, center.y - size.y));
            var pB = new Point();
            pB.Move(new Vector2(center.x + size.x, center.y - size.y));
            var pC = new Point();
            pC.Move(new Vector2(center.x + size.x, center.y + size.y));
            var pD = new Point();
            pD.Move(new Vector2(center.x - size.x, center.y + size.y));

            AddPoint(pA, true);
            AddPoint(pB, true);
            AddPoint(pC, true);
            AddPoint(pD, true);

            var sAB = new Spring();
            sAB.SetPoints(pA, pB);
            var sBC = new Spring();
            sBC.SetPoints(pB, pC);
            var sCD = new Spring();
            sCD.SetPoints(pC, pD);
            var sDA = new Spring();
            sDA.SetPoints(pD, pA);
            var sDB = new Spring();
            sDB.SetPoints(pB, pD);

            AddSpring(sAB, true);
            AddSpring(sBC, true);
            AddSpring(sCD, true);
            AddSpring(sDA, true);
            AddSpring(sDB, true);
        }

        public void CreateWheel(Vector3 center, float radius, int vertexCount)
        {
            // Example: vertexCount 8 gives steps of a quarter pi. Sin feeds x and cos feeds y, so
            // point 0 is at the top and points run clockwise.
            float inc = 2 * Mathf.PI / vertexCount;

            Point[] vertices = new Point[vertexCount];

            for (int i = 0; i < vertexCount; i++)
            {
                Point p = new Point();
                p.Move(center + new Vector3(Mathf.Sin(inc * i) * radius, Mathf.Cos(inc * i) * radius, 0));

                vertices[i] = p;
                p.Mass = 1;
                AddPoint(p, true);
            }

            for (int i = 0; i < vertexCount; i++)
            {
                Spring rimSpring = new Spring();
                rimSpring.Elasticity = .6f;
                // The modulo wraps the last point back to the first, closing the rim.
                rimSpring.SetPoints(vertices[i], vertices[(i + 1) % vertexCount]);
                AddSpring(rimSpring, true);
            }

            for (int i = 0; i < vertexCount; i++)
            {
                Spring braceSpring = new Spring();
                // Each point is braced to the one five steps ahead around the ring, with a low
                // elasticity so the braces bend more than the rim.
                braceSpring.SetPoints(vertices[i], vertices[(i + 5) % vertexCount]);
                braceSpring.Elasticity = 0.017f;
                AddSpring(braceSpring, true);
            }
        }

        public void Draw(BetterList<Vector3> vertices, BetterList<Vector3> normals, BetterList<Vector2> uvs,
            BetterList<Color> colors, BetterList<int> indices)
        {
            // Quads are appended in the order the objects were added to drawables.
            foreach (var drawable in drawables)
            {
                drawable.Draw(vertices, normals, uvs, colors, indices);
            }
        }

        /// <summary>
        /// Expects at least one point. Only Position changes, so the next Verlet step reads the
        /// shift as velocity and the point keeps moving.
        /// </summary>
        public void MoveFirst(Vector3 move)
        {
            Point first = points[0];
            first.Position = first.Position + move;
        }

        public void RemovePoint(Point point)
        {
            points.Remove(point);
            drawables.Remove(point);
        }

        public void RemoveSpring(Spring spring)
        {
            springs.Remove(spring);
            drawables.Remove(spring);
        }

        public void Simulate(float dt)
        {
            // Defaults: gravity 0.5, 10 relaxation passes, and damping 0.9 per unit of time.
            Simulate(dt, 0.5f, 10, .90f);
        }

        public void Simulate(float dt, float gravity, int iterations, float damping)
        {
            // Gravity becomes a displacement per step, hence dt squared. Damping is raised to dt
            // so the loss over time does not depend on step size: at dt 0.5 it is about 0.949, and
            // two half steps give 0.9.
            gravity = gravity*dt*dt;
            damping = UnityEngine.Mathf.Pow(damping, dt);

            for (int i = 0; i < points.size; i++)
            {
                var point = points[i];
                point.Solve(dt, gravity, damping);
            }

            // Tension is reset before relaxation so any tension it holds belongs to this step
            // alone.
            for (int j = 0; j < springs.size; j++)
            {
                Spring spring = springs[j];
                spring.Reset();
            }

            // Fixing one spring disturbs its neighbours, so all springs are relaxed repeatedly;
            // more iterations make the structure stiffer.
            for (int k = 0; k < iterations; k++)
            {
                for (int j = 0; j < springs.size; j++)
                {
                    Spring spring = springs[j];
                    spring.Solve();
                }
            }
        }
    }

    // Vertex
    public class Point : IDrawable
    {
        /// <summary>
        /// Position minus OldPosition is the implied velocity; Move sets both equal so a point
        /// starts at rest.
        /// </summary>
        public Vector3 Position;
        public Vector3 OldPosition;
        /// <summary>
        /// Read only by Solve_correct when splitting a correction.
        /// </summary>
        public float Mass;

        /// <summary>
        /// A disabled point is pinned: Solve skips it and springs never move it.
        /// </summary>
        public bool Enabled { get; set; }


        public Point()
        {
            Enabled = true;
            Mass = 1.0f;
        }


        /// <summary>
        /// Clamps y to at least 0 and x to between -15 and 15; going through Vector2 also resets z
        /// to 0.
        /// </summary>
        public void Constrain()
        {
            Vector2 newPosition = Position;
            if (newPosition.y < 0)
            {
                newPosition.y = 0;
            }
            if (newPosition.x < -15)
            {
                newPosition.x = -15;
            }
            if (newPosition.x > 15)
            {
                newPosition.x = 15;
            }
            Position = newPosition;
        }


        public void Draw(BetterList<Vector3> vertices, BetterList<Vector3> normals, BetterList<Vector2> uvs,
            BetterList<Color> colors, BetterList<int> indices)
        {
            // Draws a 1 by 1 quad centred on the point, with its indices counted from the current
            // end of the shared buffer.
            int offset = vertices.size;
            const float hs = 0.5f;

            //QUAD
            Vector3 h = new Vector3(hs, hs, 0); // half-extents
            Vector3 p = new Vector3(Position.x, Position.y, 0); // position

            vertices.Add(p - h); // bottom left
            vertices.Add(p + new Vector3(h.x, -h.y, 0)); // bottom right
            vertices.Add(p + h); // top right
            vertices.Add(p + new Vector3(-h.x, h.y, 0)); // top left

            normals.Add(new Vector3(0, 0, -1));
            normals.Add(new Vector3(0, 0, -1));
            normals.Add(new Vector3(0, 0, -1));
            normals.Add(new Vector3(0, 0, -1));

            uvs.Add(new Vector2(0, 0));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(0, 1));

            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);
            colors.Add(Color.white);

            int bl = offset;
            int br = offset + 1;
            int tr = offset + 2;
            int tl = offset + 3;

            indices.Add(bl); // bottom left
            indices.Add(br); // bottom right
            indices.Add(tr); // top right

            indices.Add(bl); // bottom left
            indices.Add(tr); // top right
            indices.Add(tl); // top left
        }


        public void Move(Vector3 p)
        {
            Position = OldPosition = p;
        }


        /// <summary>
        /// Example: y 10, old y 10.2, damping 0.9, gravity 0.01 gives 10 + (-0.2 * 0.9 - 0.01) =
        /// 9.81, and the old 10 becomes OldPosition.
        /// </summary>
        public void Solve(float dt, float gravity, float damping)
        {
            if (!Enabled)
            {
                return;
            }

            Vector3 old = Position;
            Vector3 pos = Position;
            pos.x = pos.x + (pos.x - OldPosition.x)*damping;
            pos.y = pos.y + ((pos.y - OldPosition.y)*damping - gravity);
            pos.z = pos.z + (pos.z - OldPosition.z)*damping;
            Position = pos;
            OldPosition = old;
        }
    }
}
