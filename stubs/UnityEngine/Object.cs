// Stands in for UnityEngine.Object: Unity's "fake null" for destroyed objects, Instantiate and Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return this.objectName; }
            set { this.objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && this.destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return Cloner.CloneGameObject(go, new Dictionary<Object, Object>());
            }
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                Cloner.CloneGameObject(c.gameObject, map);
                return map[c];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Serial.CopyFields(original, copy, o => o);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Only the immediate form: Unity also has Destroy(obj, t), which waits t seconds
            // before destroying, and this stub has no such overload.
            Scene.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Scene.DestroyNow(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Scene.DestroyLater(obj);
        }

        // Scene objects of a type (not assets); inactive ones only when asked.
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Scene.objects.ToArray())
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (go is T t)
                {
                    found.Add(t);
                }
                foreach (Component c in go.components)
                {
                    if (c is T ct)
                    {
                        found.Add(ct);
                    }
                }
            }
            return found.ToArray();
        }
    }

    // Instantiate's deep copy of a GameObject hierarchy.
    static class Cloner
    {
        internal static GameObject CloneGameObject(GameObject original, Dictionary<Object, Object> map)
        {
            var sources = new List<Component>();
            GameObject root = CloneTree(original, map, sources);
            root.name = original.name + "(Clone)";
            Func<Object, Object> remap = o => map.TryGetValue(o, out Object m) ? m : o;
            foreach (Component c in sources)
            {
                Serial.CopyFields(c, map[c], remap);
            }
            Scene.AddToScene(root);
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> sources)
        {
            var dst = new GameObject(src.name, false, src.transform is RectTransform);
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            dst.activeSelfFlag = src.activeSelf;
            map[src] = dst;
            foreach (Component c in src.components)
            {
                Component n = c is Transform ? dst.transform : dst.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = n;
                sources.Add(c);
            }
            foreach (Transform child in src.transform.children)
            {
                dst.transform.AddChild(CloneTree(child.gameObject, map, sources).transform);
            }
            return dst;
        }
    }
}
