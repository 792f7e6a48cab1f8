// Stands in for UnityEngine.PlayerPrefs: a key-value store persisted by Save as one JSON object file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only string and int accessors are here: Unity also has GetFloat, SetFloat and DeleteAll,
    /// which this stub lacks, though floats already in the file are read in and written back by
    /// Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string filePath;

        // PLAYERPREFS_FILE when set, else playerprefs.json in the current directory.
        public static string FilePath
        {
            get { return filePath ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json"; }
            set
            {
                filePath = value;
                values = null;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                        {
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                values[p.Name] = Read(p.Value);
                            }
                        }
                    }
                }
                return values;
            }
        }

        // Whole numbers are ints; floats are written with a decimal point or exponent.
        static object Read(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.String)
            {
                return e.GetString();
            }
            string raw = e.GetRawText();
            return raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt32(out int i) ? (object)i : e.GetSingle();
        }

        internal static void ClearCache()
        {
            values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        /// <summary>
        /// Changes reach the file only through this call, while Unity also writes its preferences
        /// to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in Values)
                    {
                        if (kv.Value is string s)
                        {
                            w.WriteString(kv.Key, s);
                        }
                        else if (kv.Value is int i)
                        {
                            w.WriteNumber(kv.Key, i);
                        }
                        else
                        {
                            string f = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture);
                            w.WritePropertyName(kv.Key);
                            w.WriteRawValue(f.IndexOfAny(new[] { '.', 'E' }) < 0 ? f + ".0" : f);
                        }
                    }
                    w.WriteEndObject();
                }
                File.WriteAllBytes(FilePath, stream.ToArray());
            }
        }
    }
}
