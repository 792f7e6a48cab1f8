// Stands in for UnityEngine.Component, Behaviour, MonoBehaviour, ScriptableObject and the
// coroutine yield types.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public override string name
        {
            get { return this.go.name; }
            set { this.go.name = value; }
        }

        public GameObject gameObject
        {
            get { return this.go; }
        }

        public Transform transform
        {
            get { return this.go.transform; }
        }

        public T GetComponent<T>()
        {
            return this.go.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return this.go.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return this.go.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return this.go.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            this.go.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            this.go.SendMessage(methodName, options);
        }

        public Animation animation
        {
            get { return this.go.GetComponent<Animation>(); }
        }

        public Renderer renderer
        {
            get { return this.go.GetComponent<Renderer>(); }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return this.m_Enabled; }
            set
            {
                if (this.m_Enabled != value)
                {
                    this.m_Enabled = value;
                    if (this is MonoBehaviour mb)
                    {
                        Scene.Reconcile(mb);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool startQueued;
        internal bool enabledState;

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(this.GetType(), methodName, false, null);
            var routine = m == null ? null : Messages.Invoke(this, m, null) as IEnumerator;
            return routine == null ? null : Scene.StartCoroutine(this, routine);
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only the constructor runs here; Unity's CreateInstance also calls the new object's
            // Awake and OnEnable.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeTime;
    }

    // Asset operations here finish at once.
    public class AsyncOperation : YieldInstruction
    {
    }
}
