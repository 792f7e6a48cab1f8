/*
 * Tests for the Verlet simulation: a free point is dropped under gravity for two steps, and a
 * point hung by a spring from a disabled point is stepped fifty times.
 */
using UnityEngine;
using Xunit;

public class VerletPhysicsTests
{

    [Fact]
    public void FreePointFallsUnderGravity()
    {
        var simulation = new VerletPhysics.Simulation();
        var point = new VerletPhysics.Point();
        point.Move(new Vector3(0, 10, 0));
        simulation.AddPoint(point, false);

        simulation.Simulate(0.1f);
        float afterOne = point.Position.y;
        simulation.Simulate(0.1f);

        Assert.True(afterOne < 10);
        // Velocity is kept between steps, so the second step falls further than the first.
        Assert.True(10 - afterOne < afterOne - point.Position.y);
    }

    [Fact]
    public void SpringHoldsRestLengthAndPinnedPointStays()
    {
        var simulation = new VerletPhysics.Simulation();
        // With Enabled false, the point is expected not to move at all, since its position is
        // later compared exactly.
        var pinned = new VerletPhysics.Point { Enabled = false };
        pinned.Move(new Vector3(0, 5, 0));
        var hanging = new VerletPhysics.Point();
        // The start gap of one unit is the length the spring is later checked against, within 0.95
        // to 1.05.
        hanging.Move(new Vector3(1, 5, 0));
        var spring = new VerletPhysics.Spring();
        spring.SetPoints(pinned, hanging);
        simulation.AddPoint(pinned, false);
        simulation.AddPoint(hanging, false);
        simulation.AddSpring(spring, false);

        // Fifty steps of 0.05 give 2.5 seconds of simulated time.
        for (int i = 0; i < 50; i++)
        {
            simulation.Simulate(0.05f);
        }

        Assert.Equal(new Vector3(0, 5, 0), pinned.Position);
        Assert.InRange((hanging.Position - pinned.Position).magnitude, 0.95f, 1.05f);
        // Falling below y = 5 shows the hanging point swung down under gravity instead of staying
        // level with the pin.
        Assert.True(hanging.Position.y < 5);
    }
}
