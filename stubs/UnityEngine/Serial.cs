// Stands in for the engine's serializer: which fields are serialized, and their deep copy for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Public and [SerializeField] instance fields of serializable types, most-derived first.
        internal static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && IsSerializable(f.FieldType, true))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        internal static FieldInfo Field(Type type, string name)
        {
            foreach (FieldInfo f in Fields(type))
            {
                if (f.Name == name)
                {
                    return f;
                }
            }
            return null;
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t == typeof(AnimationCurve))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            }
            if (t.IsValueType && t.Namespace == "UnityEngine")
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        internal static void CopyFields(object src, object dst, Func<Object, Object> remap, int depth = 0)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, Clone(f.GetValue(src), remap, depth));
            }
        }

        // Nested plain objects are copied inline down to a depth of 10, as the engine does.
        static object Clone(object v, Func<Object, Object> remap, int depth)
        {
            // Null stays null in the copy here. Unity's serializer has no null for these values:
            // it turns a null string into an empty one, and a null list, array or plain
            // serializable object into an empty or new one.
            if (v == null || v is string)
            {
                return v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum)
            {
                return v;
            }
            if (v is Object o)
            {
                return remap(o);
            }
            if (v is AnimationCurve curve)
            {
                return new AnimationCurve(curve.keys) { preWrapMode = curve.preWrapMode, postWrapMode = curve.postWrapMode };
            }
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Clone(array.GetValue(i), remap, depth), i);
                }
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(Clone(item, remap, depth));
                }
                return copy;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine")
            {
                return v;
            }
            if (depth >= 10)
            {
                return null;
            }
            object result = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : New(t);
            CopyFields(v, result, remap, depth + 1);
            return result;
        }

        // A new instance through its constructor, so that field initializers run.
        internal static object New(Type t)
        {
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                ? RuntimeHelpers.GetUninitializedObject(t)
                : Activator.CreateInstance(t, true);
        }
    }
}
