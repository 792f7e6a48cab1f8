// Stands in for UnityEngine.GameObject: components, activation, messages and lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        internal bool activeSelfFlag = true;
        readonly Transform tr;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                this.AddComponent(t);
            }
        }

        internal GameObject(string name, bool inScene, bool rect)
        {
            this.name = name;
            this.tr = rect ? new RectTransform() : new Transform();
            this.Attach(this.tr);
            this.inScene = inScene;
            if (inScene)
            {
                Scene.objects.Add(this);
            }
        }

        public Transform transform
        {
            get { return this.tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return this.activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get { return this.activeSelfFlag && ((object)this.tr.parentTransform == null || this.tr.parentTransform.gameObject.activeInHierarchy); }
        }

        public bool active
        {
            get { return this.activeInHierarchy; }
            set { this.SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (this.activeSelfFlag != value)
            {
                this.activeSelfFlag = value;
                Scene.Refresh(this);
            }
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (GameObject go in Scene.Subtree(this))
            {
                go.activeSelfFlag = state;
            }
            Scene.Refresh(this);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            this.components.Add(c);
            return c;
        }

        public Component AddComponent(Type type)
        {
            Component c = this.Attach((Component)Activator.CreateInstance(type, true));
            if (c is MonoBehaviour mb)
            {
                Scene.Reconcile(mb);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)this.AddComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in this.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in this.components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in this.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = this.GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || this.activeInHierarchy)
            {
                this.Collect(list, includeInactive);
            }
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            foreach (Component c in this.components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            foreach (Transform child in this.tr.children)
            {
                if (includeInactive || child.gameObject.activeSelfFlag)
                {
                    child.gameObject.Collect(list, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = this.tr; t != null; t = t.parentTransform)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public Renderer renderer
        {
            get { return this.GetComponent<Renderer>(); }
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            // The options argument is ignored in this stub, so RequireReceiver raises no error
            // when no script has the method, unlike Unity, which reports one.
            this.Deliver(methodName, true, value, false);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            this.Deliver(methodName, false, null, false);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            this.Deliver(methodName, false, null, true);
        }

        // Calls the named method on every script of this object (and of its active subtree when
        // broadcasting); inactive objects receive nothing, disabled scripts do.
        void Deliver(string methodName, bool hasValue, object value, bool subtree)
        {
            if (!this.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in this.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    var m = Messages.Find(mb.GetType(), methodName, hasValue, value);
                    if (m != null)
                    {
                        Messages.Invoke(mb, m, value);
                    }
                }
            }
            if (subtree)
            {
                foreach (Transform child in this.tr.children.ToArray())
                {
                    child.gameObject.Deliver(methodName, hasValue, value, true);
                }
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Scene.objects)
            {
                // Only an exact name match is tried here; Unity's GameObject.Find also takes a
                // name containing '/' as a path and walks the hierarchy along it.
                if (!go.destroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
