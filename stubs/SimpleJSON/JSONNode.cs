// Stand-in for the SimpleJSON library: a read-only JSON tree with string-typed leaves.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{

    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
        }

        public virtual JSONNode this[int index]
        {
            get { return null; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public double AsDouble
        {
            get
            {
                double value;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
            }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public bool AsBool
        {
            get
            {
                bool value;
                return bool.TryParse(Value, out value) ? value : AsDouble != 0.0;
            }
        }

        public static JSONNode Parse(string json)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument document = JsonDocument.Parse(json, options))
            {
                return From(document.RootElement);
            }
        }

        static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass node = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        node.children[property.Name] = From(property.Value);
                    }
                    return node;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.children.Add(From(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                default:
                    return new JSONData(element.GetRawText());
            }
        }
    }

    public class JSONClass : JSONNode
    {
        internal readonly Dictionary<string, JSONNode> children = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                // A missing key gives null in this stub, whereas SimpleJSON returns a placeholder
                // node that only compares equal to null, so reading Value or AsInt from a missing
                // key throws a NullReferenceException here instead of giving an empty or zero
                // result.
                return children.TryGetValue(key, out node) ? node : null;
            }
        }

        public override int Count
        {
            get { return children.Count; }
        }
    }

    public class JSONArray : JSONNode
    {
        internal readonly List<JSONNode> children = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < children.Count ? children[index] : null; }
        }

        public override int Count
        {
            get { return children.Count; }
        }
    }

    // A string, number, boolean or null; numbers and literals keep their JSON text.
    public class JSONData : JSONNode
    {
        readonly string value;

        public JSONData(string value)
        {
            this.value = value;
        }

        public override string Value
        {
            get { return value; }
        }
    }
}
