// Stands in for the engine's rendering data (renderers, meshes, materials, textures, sprites),
// colliders and gizmos. Nothing is drawn; the state the game reads back is kept.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        bool m_Enabled = true;
        [SerializeField]
        Material[] m_Materials = new Material[0];
        bool materialInstanced;

        public bool enabled { get { return this.m_Enabled; } set { this.m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return this.m_Materials.Length > 0 ? this.m_Materials[0] : null; }
            set
            {
                this.sharedMaterials = new[] { value };
                this.materialInstanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])this.m_Materials.Clone(); }
            set { this.m_Materials = (Material[])value.Clone(); }
        }

        // Reading it gives this renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!this.materialInstanced && this.sharedMaterial != null)
                {
                    // The copy comes from Instantiate and so is named with "(Clone)", while Unity
                    // names a renderer's own material copy with " (Instance)".
                    this.m_Materials[0] = (Material)Instantiate(this.m_Materials[0]);
                    this.materialInstanced = true;
                }
                return this.sharedMaterial;
            }
            set
            {
                this.sharedMaterial = value;
                this.materialInstanced = true;
            }
        }

        protected virtual Mesh BoundsMesh
        {
            get
            {
                MeshFilter filter = this.GetComponent<MeshFilter>();
                return filter == null ? null : filter.sharedMesh;
            }
        }

        // World-space box around the mesh.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = this.BoundsMesh;
                return mesh == null ? new Bounds(this.transform.position, Vector3.zero) : WorldBounds(this.transform, mesh.bounds);
            }
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var result = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                result.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            }
            return result;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField]
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return this.m_Mesh; } set { this.m_Mesh = value; } }

        protected override Mesh BoundsMesh
        {
            get { return this.m_Mesh; }
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        Mesh m_Mesh;
        bool meshInstanced;

        public Mesh sharedMesh
        {
            get { return this.m_Mesh; }
            set
            {
                this.m_Mesh = value;
                this.meshInstanced = false;
            }
        }

        // Reading it gives this filter its own copy of the shared mesh, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!this.meshInstanced && this.m_Mesh != null)
                {
                    // The copy comes from Instantiate and so is named with "(Clone)", while Unity
                    // names a filter's own mesh copy with " Instance".
                    this.m_Mesh = (Mesh)Instantiate(this.m_Mesh);
                    this.meshInstanced = true;
                }
                return this.m_Mesh;
            }
            set
            {
                this.m_Mesh = value;
                this.meshInstanced = true;
            }
        }
    }

    public sealed class Mesh : Object
    {
        [SerializeField]
        Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])this.m_Vertices.Clone(); }
            set { this.m_Vertices = (Vector3[])value.Clone(); }
        }

        public Bounds bounds
        {
            get
            {
                if (this.m_Vertices.Length == 0)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                var b = new Bounds(this.m_Vertices[0], Vector3.zero);
                foreach (Vector3 v in this.m_Vertices)
                {
                    b.Encapsulate(v);
                }
                return b;
            }
        }

        /// <summary>
        /// Empty here: in Unity it only hints that the mesh will change often, which affects its
        /// GPU buffers and no state this stub keeps.
        /// </summary>
        public void MarkDynamic()
        {
        }
    }

    public class Material : Object
    {
        [SerializeField]
        Shader m_Shader;
        [SerializeField]
        Texture m_MainTexture;
        [SerializeField]
        Color m_Color = Color.white;

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.m_Shader = shader;
        }

        /// <summary>
        /// Read-only here, while Unity's Material.shader can also be set.
        /// </summary>
        public Shader shader { get { return this.m_Shader; } }
        public Texture mainTexture { get { return this.m_MainTexture; } set { this.m_MainTexture = value; } }
        public Color color { get { return this.m_Color; } set { this.m_Color = value; } }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            this.m_MainTexture = mat.m_MainTexture;
            this.m_Color = mat.m_Color;
        }
    }

    public sealed class Shader : Object
    {
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
    }

    public class Collider : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled { get { return this.m_Enabled; } set { this.m_Enabled = value; } }

        public virtual Bounds bounds
        {
            get { return new Bounds(this.transform.position, Vector3.zero); }
        }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField]
        Vector3 m_Center = Vector3.zero;
        [SerializeField]
        Vector3 m_Size = Vector3.one;

        public Vector3 size { get { return this.m_Size; } set { this.m_Size = value; } }

        public override Bounds bounds
        {
            get { return Renderer.WorldBounds(this.transform, new Bounds(this.m_Center, this.m_Size)); }
        }
    }

    // Editor drawing; nothing is drawn headless.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
