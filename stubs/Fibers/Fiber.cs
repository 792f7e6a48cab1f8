// Stand-in for the Fibers library: cooperative routines stepped by hand (Manual) or once per frame (Update).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Fibers
{

    public enum FiberBucket
    {
        Manual,
        Update
    }

    public class Fiber
    {
        class Frame
        {
            public IEnumerator routine;
            public Action onExit;
        }

        static readonly Dictionary<FiberBucket, List<Fiber>> buckets = new Dictionary<FiberBucket, List<Fiber>>();

        readonly List<Frame> stack = new List<Frame>();
        readonly FiberBucket bucket;
        bool registered;
        int version;

        public Fiber() : this(null, FiberBucket.Update)
        {
        }

        public Fiber(IEnumerator routine) : this(routine, FiberBucket.Update)
        {
        }

        public Fiber(FiberBucket bucket) : this(null, bucket)
        {
        }

        public Fiber(IEnumerator routine, FiberBucket bucket)
        {
            this.bucket = bucket;
            if (routine != null)
            {
                Push(routine);
            }
        }

        public bool IsTerminated
        {
            get { return stack.Count == 0; }
        }

        public void Start(IEnumerator routine)
        {
            Terminate();
            if (routine != null)
            {
                Push(routine);
            }
        }

        public void Push(IEnumerator routine)
        {
            stack.Add(new Frame { routine = routine });
            if (bucket != FiberBucket.Manual && !registered)
            {
                registered = true;
                List<Fiber> list;
                if (!buckets.TryGetValue(bucket, out list))
                {
                    list = new List<Fiber>();
                    buckets[bucket] = list;
                }
                list.Add(this);
            }
        }

        // Runs the pending OnExit handlers innermost first; a yield still in flight is dropped.
        public void Terminate()
        {
            version++;
            var frames = new List<Frame>(stack);
            stack.Clear();
            Unregister();
            for (int i = frames.Count - 1; i >= 0; i--)
            {
                if (frames[i].onExit != null)
                {
                    frames[i].onExit();
                }
            }
        }

        public static void TerminateIfAble(Fiber fiber)
        {
            if (fiber != null)
            {
                fiber.Terminate();
            }
        }

        // Advances until the routine yields null (next step) or ends; returns true while it still runs.
        public bool Step()
        {
            int startVersion = version;
            while (stack.Count > 0)
            {
                Frame frame = stack[stack.Count - 1];
                bool running = frame.routine.MoveNext();
                if (version != startVersion)
                {
                    return !IsTerminated;
                }
                if (!running)
                {
                    Pop(frame);
                    if (version != startVersion)
                    {
                        return !IsTerminated;
                    }
                    continue;
                }
                object current = frame.routine.Current;
                if (current == null)
                {
                    return true;
                }
                OnExit onExit = current as OnExit;
                Goto jump = current as Goto;
                WaitForSeconds waitForSeconds = current as WaitForSeconds;
                if (onExit != null)
                {
                    frame.onExit += onExit.handler;
                }
                else if (jump != null)
                {
                    Pop(frame);
                    if (version != startVersion)
                    {
                        return !IsTerminated;
                    }
                    stack.Add(new Frame { routine = jump.routine });
                }
                else if (waitForSeconds != null)
                {
                    stack.Add(new Frame { routine = new Wait(waitForSeconds.seconds) });
                }
                else if (current is IEnumerator)
                {
                    stack.Add(new Frame { routine = (IEnumerator)current });
                }
                else if (!(current is AsyncOperation))
                {
                    return true;
                }
            }
            Unregister();
            return false;
        }

        void Pop(Frame frame)
        {
            stack.Remove(frame);
            if (frame.onExit != null)
            {
                frame.onExit();
            }
        }

        void Unregister()
        {
            if (registered)
            {
                registered = false;
                buckets[bucket].Remove(this);
            }
        }

        // Steps every live fiber of the bucket once; fibers that join during the pass wait for the next one.
        // A fiber that throws is terminated, and the exception is rethrown once the others have stepped.
        public static void StepBucket(FiberBucket bucket)
        {
            List<Fiber> list;
            if (!buckets.TryGetValue(bucket, out list))
            {
                return;
            }
            List<Exception> errors = null;
            foreach (Fiber fiber in list.ToArray())
            {
                if (!fiber.registered)
                {
                    continue;
                }
                try
                {
                    fiber.Step();
                }
                catch (Exception e)
                {
                    (errors = errors ?? new List<Exception>()).Add(e);
                    fiber.Terminate();
                }
            }
            if (errors != null)
            {
                if (errors.Count == 1)
                {
                    ExceptionDispatchInfo.Capture(errors[0]).Throw();
                }
                throw new AggregateException(errors);
            }
        }

        public static void ClearBuckets()
        {
            foreach (List<Fiber> list in buckets.Values)
            {
                foreach (Fiber fiber in list)
                {
                    fiber.registered = false;
                }
                list.Clear();
            }
        }

        // Yield instruction: waits this many seconds of game time.
        public class Wait : IEnumerator
        {
            readonly float seconds;
            float elapsed;
            bool started;

            public Wait(float seconds)
            {
                this.seconds = seconds;
            }

            public object Current
            {
                get { return null; }
            }

            public bool MoveNext()
            {
                if (started)
                {
                    elapsed += Time.deltaTime;
                }
                started = true;
                return elapsed < seconds;
            }

            public void Reset()
            {
                started = false;
                elapsed = 0f;
            }
        }

        // Yield instruction: sets the handler run when the yielding routine ends or the fiber is terminated.
        public class OnExit
        {
            public readonly Action handler;

            public OnExit(Action handler)
            {
                this.handler = handler;
            }
        }

        // Yield instruction: replaces the yielding routine with another.
        public class Goto
        {
            public readonly IEnumerator routine;

            public Goto(IEnumerator routine)
            {
                this.routine = routine;
            }
        }
    }
}
