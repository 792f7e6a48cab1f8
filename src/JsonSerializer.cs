/*
 * Both directions share GetMembers, so a member is written under the same key it is read back
 * from. Writing goes through GetValue and ToJson, and ToJson recurses into ObjectToHashtable for
 * embedded objects and non-scalar container elements. Reading runs HashtableToObject, FromJson,
 * ElementFromJson and ConvertValue, which cast nested values back from the Hashtable and ArrayList
 * shapes that writing produces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Converts objects to Hashtables and back through their [JsonSerializable] members, public or
/// not, on the type and all its base classes. Enums are written as ints and read from ints or
/// names; keys missing from a Hashtable leave the constructor's defaults.
/// </summary>
public static class JsonSerializer
{

    /// <summary>
    /// DeclaredOnly limits each lookup to one class's own members, so walking the base types also
    /// reaches private members declared in base classes, and no inherited member is seen twice.
    /// </summary>
    private const BindingFlags DeclaredMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// obj must not be null, since GetType is called on it. Members whose value is null are left
    /// out of the table, so reading the table back keeps the constructor's default for them.
    /// </summary>
    public static Hashtable ObjectToHashtable(object obj)
    {
        Hashtable table = new Hashtable();
        foreach (KeyValuePair<MemberInfo, JsonSerializableAttribute> member in GetMembers(obj.GetType()))
        {
            object value = GetValue(member.Key, obj);
            if (value != null)
            {
                table[member.Value.Key] = ToJson(value, member.Value.Option);
            }
        }
        return table;
    }

    public static T HashtableToObject<T>(Hashtable table)
    {
        return (T)HashtableToObject(typeof(T), table);
    }

    /// <summary>
    /// Passing true to CreateInstance lets a type with only a private parameterless constructor be
    /// built; a type with no parameterless constructor fails here.
    /// </summary>
    public static object HashtableToObject(Type type, Hashtable table)
    {
        object obj = Activator.CreateInstance(type, true);
        foreach (KeyValuePair<MemberInfo, JsonSerializableAttribute> member in GetMembers(type))
        {
            // The Hashtable indexer gives null both for a missing key and for a null value, so in
            // either case the member keeps its default.
            object json = table[member.Value.Key];
            if (json != null)
            {
                SetValue(member.Key, obj, FromJson(json, MemberType(member.Key), member.Value));
            }
        }
        return obj;
    }

    /// <summary>
    /// Attributed members from the type down to its bases; a key already taken by a derived class
    /// (an override) is skipped.
    /// </summary>
    private static List<KeyValuePair<MemberInfo, JsonSerializableAttribute>> GetMembers(Type type)
    {
        List<KeyValuePair<MemberInfo, JsonSerializableAttribute>> members = new List<KeyValuePair<MemberInfo, JsonSerializableAttribute>>();
        HashSet<string> keys = new HashSet<string>();
        // The derived type is visited first, so its member claims the key. For example, if a base
        // and a derived class both use key "id", only the derived member is added.
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
        {
            foreach (MemberInfo info in t.GetMembers(DeclaredMembers))
            {
                JsonSerializableAttribute attribute = (JsonSerializableAttribute)Attribute.GetCustomAttribute(info, typeof(JsonSerializableAttribute), false);
                if (attribute != null && keys.Add(attribute.Key))
                {
                    members.Add(new KeyValuePair<MemberInfo, JsonSerializableAttribute>(info, attribute));
                }
            }
        }
        return members;
    }

    private static Type MemberType(MemberInfo info)
    {
        // Any attributed member that is not a property is cast to FieldInfo, so the attribute may
        // only sit on fields and properties.
        return info is PropertyInfo ? ((PropertyInfo)info).PropertyType : ((FieldInfo)info).FieldType;
    }

    private static object GetValue(MemberInfo info, object obj)
    {
        return info is PropertyInfo ? ((PropertyInfo)info).GetValue(obj) : ((FieldInfo)info).GetValue(obj);
    }

    private static void SetValue(MemberInfo info, object obj, object value)
    {
        if (info is PropertyInfo)
        {
            // Properties without a setter are skipped, so they keep whatever the constructor gave
            // them.
            if (((PropertyInfo)info).CanWrite)
            {
                ((PropertyInfo)info).SetValue(obj, value);
            }
        }
        else
        {
            ((FieldInfo)info).SetValue(obj, value);
        }
    }

    private static object ToJson(object value, JsonOption option)
    {
        if (option == JsonOption.Embedded)
        {
            return ObjectToHashtable(value);
        }
        if (option == JsonOption.Container)
        {
            if (value is IDictionary)
            {
                Hashtable table = new Hashtable();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    // Keys become invariant-culture strings, so 1.5 is written as "1.5" in any
                    // culture; FromJson converts them back. Two keys with the same string form
                    // collide, and the later one wins.
                    table[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ElementToJson(entry.Value);
                }
                return table;
            }
            ArrayList list = new ArrayList();
            foreach (object element in (IEnumerable)value)
            {
                list.Add(ElementToJson(element));
            }
            return list;
        }
        // An enum is written as its numeric value, so a member with value 2 becomes 2.
        return value is Enum ? (object)Convert.ToInt32(value) : value;
    }

    private static object ElementToJson(object element)
    {
        // Any element other than null, a string, an enum or a primitive is written as a nested
        // Hashtable of its own attributed members.
        if (element == null || element is string || element is Enum || element.GetType().IsPrimitive)
        {
            return ToJson(element, JsonOption.None);
        }
        return ObjectToHashtable(element);
    }

    private static object FromJson(object json, Type type, JsonSerializableAttribute attribute)
    {
        if (attribute.Option == JsonOption.Embedded)
        {
            return HashtableToObject(type, (Hashtable)json);
        }
        if (attribute.Option != JsonOption.Container)
        {
            return ConvertValue(json, type);
        }
        Type[] arguments = type.IsGenericType ? type.GetGenericArguments() : new Type[0];
        // The element type comes from ContainerType or from the last generic argument: List<Foo>
        // gives Foo, and Dictionary<int, Foo> gives Foo. A non-generic container therefore needs
        // ContainerType set.
        Type elementType = attribute.ContainerType ?? arguments[arguments.Length - 1];
        // && binds tighter than ||, so this branch takes any IDictionary type, or an interface
        // with two generic arguments. Non-generic dictionaries fall back to string keys.
        if (typeof(IDictionary).IsAssignableFrom(type) || type.IsInterface && arguments.Length == 2)
        {
            Type keyType = arguments.Length == 2 ? arguments[0] : typeof(string);
            // Interfaces cannot be instantiated, so a Dictionary<,> or List<> of the resolved
            // types is created instead; concrete types need a parameterless constructor.
            IDictionary dictionary = (IDictionary)Activator.CreateInstance(type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(keyType, elementType) : type);
            foreach (DictionaryEntry entry in (Hashtable)json)
            {
                // Keys arrive as the strings ToJson wrote, so for an int key "3" becomes 3 here.
                dictionary[ConvertValue(entry.Key, keyType)] = ElementFromJson(entry.Value, elementType);
            }
            return dictionary;
        }
        // Concrete list types must implement the non-generic IList, as List<T> does.
        IList list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(elementType) : type);
        foreach (object element in (IList)json)
        {
            list.Add(ElementFromJson(element, elementType));
        }
        return list;
    }

    private static object ElementFromJson(object json, Type type)
    {
        return json is Hashtable ? HashtableToObject(type, (Hashtable)json) : ConvertValue(json, type);
    }

    /// <summary>
    /// Numbers arrive as doubles, enums as numbers or names.
    /// </summary>
    private static object ConvertValue(object json, Type type)
    {
        if (json == null)
        {
            return null;
        }
        // int? resolves to int, so a double 5.0 converts to 5 and is stored as the nullable's
        // value.
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type.IsEnum)
        {
            // Names are matched ignoring case; numbers go through Int64, so 2.0 picks the member
            // with value 2.
            return json is string ? Enum.Parse(type, (string)json, true) : Enum.ToObject(type, Convert.ToInt64(json, CultureInfo.InvariantCulture));
        }
        if (type.IsInstanceOfType(json))
        {
            return json;
        }
        // ChangeType turns a double 3.0 into an int 3; it throws when no conversion exists.
        return Convert.ChangeType(json, type, CultureInfo.InvariantCulture);
    }
}
