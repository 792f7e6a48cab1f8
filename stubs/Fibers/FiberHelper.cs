// Stand-in for the fiber helper layer on top of Fibers: the shared fiber pool and routine combinators.
using System.Collections;
using Fibers;

public static class FiberCtrl
{
    static readonly FiberPool pool = new FiberPool();

    public static FiberPool Pool
    {
        get { return pool; }
    }
}

// Fire-and-forget fibers stepped once per frame.
public class FiberPool
{
    public void Run(IEnumerator routine)
    {
        new Fiber(routine, FiberBucket.Update);
    }

    public void Run(IEnumerator routine, bool flag)
    {
        Run(routine);
    }
}

public static class FiberHelper
{
    public enum WaitFlag
    {
        None,
        Default,
        DefaultFlags
    }

    public static IEnumerator Wait(float seconds)
    {
        return new Fiber.Wait(seconds);
    }

    public static IEnumerator Wait(float seconds, WaitFlag flag)
    {
        return new Fiber.Wait(seconds);
    }

    // Runs the routines side by side and ends when all have ended; ending early terminates the rest.
    public static IEnumerator Compound(params IEnumerator[] routines)
    {
        Fiber[] fibers = new Fiber[routines.Length];
        for (int i = 0; i < routines.Length; i++)
        {
            fibers[i] = new Fiber(routines[i], FiberBucket.Manual);
        }
        yield return new Fiber.OnExit(delegate
        {
            foreach (Fiber fiber in fibers)
            {
                fiber.Terminate();
            }
        });
        while (true)
        {
            bool running = false;
            foreach (Fiber fiber in fibers)
            {
                if (!fiber.IsTerminated && fiber.Step())
                {
                    running = true;
                }
            }
            if (!running)
            {
                yield break;
            }
            yield return null;
        }
    }

    public static IEnumerator RunParallel(params IEnumerator[] routines)
    {
        return Compound(routines);
    }

    // Runs the routines one after another.
    public static IEnumerator Combine(params IEnumerator[] routines)
    {
        foreach (IEnumerator routine in routines)
        {
            yield return routine;
        }
    }
}
