// Stands in for UnityEngine.Resources and TextAsset: assets read from the repository's Resources/ folder.
//
// <path>.json is a prefab or a ScriptableObject asset (a TextAsset when one is asked for); <path>.bytes
// / .txt a TextAsset; an image (.png, .jpg, .tga, .psd) a blank Texture2D or Sprite named after the
// file, as is a missing image asked for as Texture/Texture2D/Sprite. Anything else gives null.
// Loaded assets are cached per path.
//
// Prefab: {"name":"X", "active":true, "layer":0, "rect":false, "position":[x,y,z],
//          "rotation":[x,y,z] (euler), "scale":[x,y,z], "components":[{"type":"TypeName", "<field>":value}],
//          "children":[ same shape ]}; pose is local, every key optional.
// Asset:  {"type":"TypeName", "<field>":value, ...}.
// Fields: public and [SerializeField] fields only, by exact name (engine types use Unity's m_ names,
// e.g. Behaviour "m_Enabled", Camera "m_FieldOfView"); unknown names are an error. Values: numbers,
// bools, strings, enums by name or number; Vector2/3/4, Quaternion (3 euler or 4 values), Color, Rect,
// Bounds (center then size) as arrays; arrays and List<T> as arrays; plain [Serializable] types as
// objects; AnimationCurve as {"keys":[[t,v,inTangent,outTangent],...],"pre":"Clamp","post":"Loop"};
// object references as "@Child/Path" inside the prefab ("." is the root) or "#Other/Asset" through
// Resources, either optionally followed by ":TypeName" to pick a component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };
        static string root;

        // GAME_RESOURCES when set, else the Resources/ folder next to Game.sln above the current
        // directory or the program's directory.
        static string Root
        {
            get
            {
                if (root == null)
                {
                    root = Environment.GetEnvironmentVariable("GAME_RESOURCES");
                    root = string.IsNullOrEmpty(root) ? null : root;
                    foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    {
                        for (DirectoryInfo d = new DirectoryInfo(start); root == null && d != null; d = d.Parent)
                        {
                            if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Game.sln")))
                            {
                                root = Path.Combine(d.FullName, "Resources");
                            }
                        }
                    }
                    root = root ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources");
                }
                return root;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            Object asset = Find(path, type);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                asset = go.GetComponent(type);
            }
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        // A .json file is read as a prefab or asset, unless a TextAsset is asked for.
        static Object Find(string path, Type type)
        {
            bool sprite = type == typeof(Sprite);
            bool text = type == typeof(TextAsset);
            string key = sprite ? path + "|Sprite" : text ? path + "|Text" : path;
            if (cache.TryGetValue(key, out Object cached) && cached != null)
            {
                return cached;
            }
            string file = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            string textFile = Array.Find(text ? new[] { ".bytes", ".txt", ".json" } : new[] { ".bytes", ".txt" }, e => File.Exists(file + e));
            Object asset = null;
            if (!text && File.Exists(file + ".json"))
            {
                asset = new AssetReader(file + ".json", name).Read(key);
            }
            else if (textFile != null)
            {
                asset = new TextAsset(File.ReadAllBytes(file + textFile)) { name = name };
            }
            else if (sprite || typeof(Texture).IsAssignableFrom(type) || Array.Exists(imageExtensions, e => File.Exists(file + e)))
            {
                asset = sprite ? (Object)new Sprite { name = name } : new Texture2D { name = name };
            }
            if (asset != null)
            {
                cache[key] = asset;
            }
            return asset;
        }

        internal static void Cache(string key, Object asset)
        {
            cache[key] = asset;
        }

        // Unity reads an unloaded asset again from its file when it is next used, into the same
        // object, so every reference sees the saved state again; this reads it at once. A prefab
        // only leaves the cache.
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(cache))
            {
                if (ReferenceEquals(kv.Value, assetToUnload))
                {
                    cache.Remove(kv.Key);
                    // Unity refuses a GameObject or Component here with an error, where this stub
                    // drops the prefab from the cache and goes on.
                    if (!(assetToUnload is GameObject))
                    {
                        Object saved = Find(kv.Key.Split('|')[0], assetToUnload.GetType());
                        Serial.CopyFields(saved, assetToUnload, o => ReferenceEquals(o, saved) ? assetToUnload : o);
                        cache[kv.Key] = assetToUnload;
                    }
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and leaves the cache as it is, while Unity unloads every asset that is
            // no longer referenced.
            return new AsyncOperation();
        }

        internal static void ClearCache()
        {
            cache.Clear();
            root = null;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes
        {
            get { return this.data; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(this.data).TrimStart('\uFEFF'); }
        }
    }

    // Builds one asset from its JSON file (format at the top of this file).
    sealed class AssetReader
    {
        static readonly string[] nodeKeys = { "name", "active", "layer", "rect", "position", "rotation", "scale", "components", "children" };
        static Dictionary<string, Type> typesByFullName;
        static Dictionary<string, Type> typesByName;
        static int indexedAssemblies;
        readonly string file;
        readonly string assetName;
        readonly List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
        GameObject root;

        internal AssetReader(string file, string assetName)
        {
            this.file = file;
            this.assetName = assetName;
        }

        // The asset is cached before its fields are read, so assets may refer to each other.
        internal Object Read(string key)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(this.file), options))
            {
                JsonElement e = doc.RootElement;
                Object asset;
                if (e.TryGetProperty("type", out JsonElement typeName) && !e.TryGetProperty("components", out _))
                {
                    Type type = this.TypeByName(typeName.GetString());
                    if (!typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                    {
                        throw this.Error(type + " is not an asset type");
                    }
                    asset = (Object)Activator.CreateInstance(type, true);
                    asset.name = this.assetName;
                    this.pending.Add(new KeyValuePair<object, JsonElement>(asset, e));
                }
                else
                {
                    asset = this.root = this.Node(e, null);
                }
                Resources.Cache(key, asset);
                foreach (KeyValuePair<object, JsonElement> p in this.pending)
                {
                    this.SetFields(p.Key, p.Value);
                }
                return asset;
            }
        }

        GameObject Node(JsonElement e, Transform parent)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (Array.IndexOf(nodeKeys, p.Name) < 0)
                {
                    throw this.Error("unknown key '" + p.Name + "' on a game object");
                }
            }
            string name = e.TryGetProperty("name", out JsonElement n) ? n.GetString() : parent == null ? this.assetName : "GameObject";
            var go = new GameObject(name, false, e.TryGetProperty("rect", out JsonElement rect) && rect.GetBoolean());
            if (parent != null)
            {
                parent.AddChild(go.transform);
            }
            go.activeSelfFlag = !e.TryGetProperty("active", out JsonElement active) || active.GetBoolean();
            go.layer = e.TryGetProperty("layer", out JsonElement layer) ? layer.GetInt32() : 0;
            if (e.TryGetProperty("position", out JsonElement pos))
            {
                go.transform.localPosition = (Vector3)this.Convert(pos, typeof(Vector3));
            }
            if (e.TryGetProperty("rotation", out JsonElement rot))
            {
                go.transform.localRotation = (Quaternion)this.Convert(rot, typeof(Quaternion));
            }
            if (e.TryGetProperty("scale", out JsonElement scale))
            {
                go.transform.localScale = (Vector3)this.Convert(scale, typeof(Vector3));
            }
            if (e.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = this.TypeByName(c.GetProperty("type").GetString());
                    if (!typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type))
                    {
                        throw this.Error(type + " is not a component type");
                    }
                    this.pending.Add(new KeyValuePair<object, JsonElement>(go.Attach((Component)Activator.CreateInstance(type, true)), c));
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement c in children.EnumerateArray())
                {
                    this.Node(c, go.transform);
                }
            }
            return go;
        }

        void SetFields(object target, JsonElement e)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "type" && target is Object)
                {
                    continue;
                }
                FieldInfo f = Serial.Field(target.GetType(), p.Name);
                if (f == null)
                {
                    throw this.Error("unknown field '" + p.Name + "' on " + target.GetType());
                }
                try
                {
                    f.SetValue(target, this.Convert(p.Value, f.FieldType));
                }
                catch (Exception ex) when (!(ex is InvalidDataException))
                {
                    throw this.Error("field '" + p.Name + "' on " + target.GetType() + ": " + ex.Message);
                }
            }
        }

        object Convert(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return e.GetString();
            }
            if (t == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (t.IsEnum)
            {
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive)
            {
                return System.Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return this.Reference(e.GetString(), t);
            }
            if (t == typeof(AnimationCurve))
            {
                return this.Curve(e);
            }
            if (t == typeof(LayerMask))
            {
                return (LayerMask)e.GetInt32();
            }
            if (t.IsArray)
            {
                Array array = Array.CreateInstance(t.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    array.SetValue(this.Convert(item, t.GetElementType()), i++);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(this.Convert(item, t.GetGenericArguments()[0]));
                }
                return list;
            }
            if (e.ValueKind == JsonValueKind.Array)
            {
                return Floats(e, t);
            }
            object value = Serial.New(t);
            this.SetFields(value, e);
            return value;
        }

        // Vectors, Quaternion, Color, Rect and Bounds written as arrays of numbers.
        static object Floats(JsonElement e, Type t)
        {
            var f = new List<float>();
            foreach (JsonElement item in e.EnumerateArray())
            {
                f.Add(item.GetSingle());
            }
            if (t == typeof(Quaternion) && f.Count == 3)
            {
                return Quaternion.Euler(f[0], f[1], f[2]);
            }
            if (t == typeof(Bounds) && f.Count == 6)
            {
                return new Bounds(new Vector3(f[0], f[1], f[2]), new Vector3(f[3], f[4], f[5]));
            }
            Type[] signature = new Type[f.Count];
            Array.Fill(signature, typeof(float));
            ConstructorInfo ctor = t.GetConstructor(signature);
            if (ctor == null)
            {
                throw new FormatException("no " + t.Name + " from " + f.Count + " numbers");
            }
            return ctor.Invoke(f.ConvertAll(x => (object)x).ToArray());
        }

        AnimationCurve Curve(JsonElement e)
        {
            var keys = new List<Keyframe>();
            var curve = new AnimationCurve();
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "keys")
                {
                    foreach (JsonElement k in p.Value.EnumerateArray())
                    {
                        float[] v = new float[4];
                        int i = 0;
                        foreach (JsonElement x in k.EnumerateArray())
                        {
                            v[i++] = x.GetSingle();
                        }
                        keys.Add(new Keyframe(v[0], v[1], v[2], v[3]));
                    }
                }
                else if (p.Name == "pre")
                {
                    curve.preWrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), p.Value.GetString());
                }
                else if (p.Name == "post")
                {
                    curve.postWrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), p.Value.GetString());
                }
                else
                {
                    throw this.Error("unknown curve key '" + p.Name + "'");
                }
            }
            curve.keys = keys.ToArray();
            return curve;
        }

        // "@Child/Path" or "#Asset/Path", optionally ":TypeName", converted to the field's type.
        Object Reference(string text, Type t)
        {
            int colon = text.LastIndexOf(':');
            string typeName = colon > 0 ? text.Substring(colon + 1) : null;
            string path = colon > 0 ? text.Substring(1, colon - 1) : text.Substring(1);
            Object target;
            if (text.StartsWith("@"))
            {
                if (this.root == null)
                {
                    throw new FormatException("\"" + text + "\" points into a prefab, and this asset is none");
                }
                Transform found = path == "." ? this.root.transform : this.root.transform.Find(path);
                target = found == null ? null : found.gameObject;
            }
            else if (text.StartsWith("#"))
            {
                target = Resources.Load(path, typeName == null && !typeof(Component).IsAssignableFrom(t) ? t : typeof(Object));
            }
            else
            {
                throw new FormatException("a reference is \"@Child/Path\" or \"#Asset/Path\", not \"" + text + "\"");
            }
            if (target == null)
            {
                throw new FormatException("nothing at \"" + text + "\"");
            }
            GameObject go = target as GameObject;
            if (typeName != null)
            {
                target = go == null ? null : go.GetComponent(this.TypeByName(typeName));
            }
            else if (go != null && !t.IsInstanceOfType(go))
            {
                target = go.GetComponent(t);
            }
            if (target == null || !t.IsInstanceOfType(target))
            {
                throw new FormatException("\"" + text + "\" is not a " + t.Name);
            }
            return target;
        }

        // Global namespace first, then UnityEngine, UnityEngine.UI, then any namespace.
        Type TypeByName(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length != indexedAssemblies)
            {
                IndexTypes(assemblies);
            }
            foreach (string full in new[] { name, "UnityEngine." + name, "UnityEngine.UI." + name })
            {
                if (typesByFullName.TryGetValue(full, out Type t))
                {
                    return t;
                }
            }
            if (typesByName.TryGetValue(name, out Type any))
            {
                return any;
            }
            throw this.Error("unknown type '" + name + "'");
        }

        static void IndexTypes(Assembly[] assemblies)
        {
            indexedAssemblies = assemblies.Length;
            typesByFullName = new Dictionary<string, Type>();
            typesByName = new Dictionary<string, Type>();
            foreach (Assembly a in assemblies)
            {
                string an = a.GetName().Name;
                if (an.StartsWith("System") || an.StartsWith("Microsoft") || an.StartsWith("xunit") || an == "netstandard" || an == "mscorlib")
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = Array.FindAll(ex.Types, x => x != null);
                }
                foreach (Type t in types)
                {
                    if (t.FullName == null)
                    {
                        continue;
                    }
                    typesByFullName[t.FullName] = t;
                    if (!typesByName.ContainsKey(t.Name))
                    {
                        typesByName[t.Name] = t;
                    }
                }
            }
        }

        InvalidDataException Error(string message)
        {
            return new InvalidDataException(this.file + ": " + message);
        }
    }
}
