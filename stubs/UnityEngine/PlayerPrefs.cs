// Stand-in for the Unity engine: PlayerPrefs, kept in the JSON file "PlayerPrefs.json" inside
// Engine.PersistentDataPath. The file is read on first use and written on every Set, Delete and
// Save. Layout: {"int": {key: n}, "float": {key: x}, "string": {key: "s"}}; a key lives in one
// section only, as in Unity a key has one type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Each SetInt, SetFloat or SetString call rewrites the whole file at once. Unity instead keeps
    /// changes in memory until Save or application quit, and keeps them in a platform store such as
    /// the registry on Windows rather than a JSON file. An unreadable file logs a warning and keeps
    /// only the entries read before the error.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void ForgetCache()
        {
            values = null;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) values = Load();
                return values;
            }
        }

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return result;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                    {
                        if (section.Value.ValueKind != JsonValueKind.Object) continue;
                        foreach (JsonProperty entry in section.Value.EnumerateObject())
                        {
                            switch (section.Name)
                            {
                                case "int": result[entry.Name] = entry.Value.GetInt32(); break;
                                case "float": result[entry.Name] = entry.Value.GetSingle(); break;
                                case "string": result[entry.Name] = entry.Value.GetString() ?? string.Empty; break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
            return result;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.PersistentDataPath);
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    WriteSection(writer, "int", typeof(int));
                    WriteSection(writer, "float", typeof(float));
                    WriteSection(writer, "string", typeof(string));
                    writer.WriteEndObject();
                }
                File.WriteAllText(FilePath, Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        private static void WriteSection(Utf8JsonWriter writer, string section, Type type)
        {
            writer.WriteStartObject(section);
            foreach (KeyValuePair<string, object> pair in Values)
            {
                if (pair.Value.GetType() != type) continue;
                if (type == typeof(int)) writer.WriteNumber(pair.Key, (int)pair.Value);
                else if (type == typeof(float)) writer.WriteNumber(pair.Key, (float)pair.Value);
                else writer.WriteString(pair.Key, (string)pair.Value);
            }
            writer.WriteEndObject();
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
            Save();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }
    }
}
