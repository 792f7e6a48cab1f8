// Stands in for the engine's player loop: scene registry, script lifecycle (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), deferred destruction and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The driver API: the host and the tests run the game frame by frame through this class.
    public static class EngineLoop
    {
        // Exceptions thrown by scripts; the frame goes on, as in Unity, and they are printed to stderr.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>
        /// Frames here run only the start, update, coroutine, late update and destroy steps. Unlike
        /// Unity's player loop, this stub never runs FixedUpdate, physics or rendering.
        /// </summary>
        public static void RunFrame(float deltaSeconds)
        {
            Time.BeginFrame(deltaSeconds);
            Scene.RunStarts();
            Scene.RunUpdates(false);
            Scene.StepCoroutines();
            try
            {
                Fibers.Fiber.StepBucket(Fibers.FiberBucket.Update);
            }
            catch (Exception e)
            {
                Report(e, "Fibers");
            }
            Scene.RunUpdates(true);
            Scene.ProcessDestroys();
            Input.EndFrame();
        }

        public static void Reset()
        {
            Scene.Clear();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.OpenedUrls.Clear();
            PlayerPrefs.ClearCache();
            Random.InitState(Random.DefaultSeed());
            Fibers.Fiber.ClearBuckets();
            UIGlobalEvents.Reset();
            Exceptions.Clear();
        }

        public static void SendApplicationPause(bool paused)
        {
            Scene.SendToAll("OnApplicationPause", paused);
        }

        internal static void Report(Exception e, string where)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }
    }

    // Per-type lookup of methods called by name (lifecycle messages, SendMessage, coroutines).
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        // Methods of that name, most-derived declaration first, any visibility.
        static MethodInfo[] Candidates(Type type, string name)
        {
            if (!cache.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                cache[(type, name)] = found;
            }
            return found;
        }

        // A one-parameter method that accepts the value, else a parameterless one.
        internal static MethodInfo Find(Type type, string name, bool hasValue, object value)
        {
            MethodInfo noArgs = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    noArgs = noArgs ?? m;
                }
                else if (hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    return m;
                }
            }
            return noArgs;
        }

        internal static object Invoke(Object target, MethodInfo m, object value)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.Report(e.InnerException, target.GetType().Name + "." + m.Name);
                return null;
            }
        }

        internal static void Send(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, false, null);
            if (m != null)
            {
                Invoke(target, m, null);
            }
        }
    }

    static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        // Puts a hierarchy built outside the scene (a clone) into it and wakes it up.
        internal static void AddToScene(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                go.inScene = true;
                objects.Add(go);
            }
            Refresh(root);
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
            return list;
        }

        // Brings every script of the subtree in line with its object's activation.
        internal static void Refresh(GameObject root)
        {
            if (!root.inScene)
            {
                return;
            }
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Reconcile(mb);
                    }
                }
            }
        }

        internal static void Reconcile(MonoBehaviour b)
        {
            GameObject go = b.gameObject;
            if (b.destroyed || !go.inScene)
            {
                return;
            }
            if (!b.awoken && go.activeInHierarchy)
            {
                b.awoken = true;
                scripts.Add(b);
                Messages.Send(b, "Awake");
                if (b.destroyed)
                {
                    return;
                }
            }
            bool active = go.activeInHierarchy;
            bool want = b.awoken && active && b.enabled;
            if (want == b.enabledState)
            {
                return;
            }
            b.enabledState = want;
            if (want)
            {
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    pendingStart.Add(b);
                }
                Messages.Send(b, "OnEnable");
            }
            else
            {
                if (!active)
                {
                    coroutines.RemoveAll(co => co.owner == b);
                }
                Messages.Send(b, "OnDisable");
            }
        }

        internal static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    b.startQueued = false;
                    if (b.destroyed || b.started || !b.enabledState)
                    {
                        continue;
                    }
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            }
        }

        internal static void RunUpdates(bool late)
        {
            string name = late ? "LateUpdate" : "Update";
            int count = scripts.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = scripts[i];
                if (!b.destroyed && b.started && b.enabledState)
                {
                    Messages.Send(b, name);
                }
            }
        }

        internal static void SendToAll(string name, object value)
        {
            foreach (MonoBehaviour b in scripts.ToArray())
            {
                if (!b.destroyed && b.enabledState)
                {
                    MethodInfo m = Messages.Find(b.GetType(), name, true, value);
                    if (m != null)
                    {
                        Messages.Invoke(b, m, value);
                    }
                }
            }
        }

        internal static void DestroyLater(Object obj)
        {
            if ((object)obj != null && !obj.destroyed && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            scripts.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = Subtree(go);
                var behaviours = new List<MonoBehaviour>();
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components)
                    {
                        if (c is MonoBehaviour mb)
                        {
                            behaviours.Add(mb);
                        }
                    }
                }
                foreach (MonoBehaviour mb in behaviours)
                {
                    Disable(mb);
                }
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (mb.awoken && !mb.destroyed)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                }
                go.transform.Detach();
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform is silently ignored here, whereas Unity refuses it and
                // logs an error.
                if (comp is Transform)
                {
                    return;
                }
                if (comp is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Disable(MonoBehaviour b)
        {
            coroutines.RemoveAll(co => co.owner == b);
            if (b.enabledState)
            {
                b.enabledState = false;
                Messages.Send(b, "OnDisable");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (Step(co))
            {
                coroutines.Add(co);
            }
            return co;
        }

        internal static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy || !Step(co))
                {
                    coroutines.Remove(co);
                }
            }
        }

        // Runs the routine to its next yield; false when it has finished.
        static bool Step(Coroutine co)
        {
            if (Time.time < co.resumeTime)
            {
                return true;
            }
            try
            {
                if (!co.routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                EngineLoop.Report(e, co.owner.GetType().Name + " coroutine");
                return false;
            }
            // Only WaitForSeconds delays a coroutine here. Any other yielded value resumes it on
            // the next frame, including a nested IEnumerator, a Coroutine or WaitForEndOfFrame.
            // Unity instead waits for a nested routine to finish, or for the end of the current
            // frame.
            co.resumeTime = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            return true;
        }

        internal static void Clear()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            scripts.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
        }
    }
}
