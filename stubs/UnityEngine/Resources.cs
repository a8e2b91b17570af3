// Stand-in for the Unity engine: Resources.Load. An asset is the file
// "<Engine.ResourcesPath>/<path>.json": a JSON object whose "$type" property is the full name of
// the asset's class (a ScriptableObject or other UnityEngine.Object) and whose other properties are
// its serialized fields by name, e.g.
//   { "$type": "CyroNix.ApplicationConfigurationObject",
//     "applicationConfiguration": { "isOffline": false, "applicationDataServerAddress": "http://127.0.0.1:5000" } }
// A file without "$type" (or one asked for as a TextAsset) loads as a TextAsset holding the text.
// A missing file gives null. The same path returns the same object until Engine.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();

        internal static void ForgetCache()
        {
            cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
            List<Object> loaded;
            if (!cache.TryGetValue(path, out loaded))
            {
                loaded = new List<Object>();
                cache[path] = loaded;
            }
            foreach (Object cached in loaded)
            {
                if (cached && systemTypeInstance.IsInstanceOfType(cached)) return cached;
            }
            string file = Path.Combine(Engine.ResourcesPath, path + ".json");
            if (!File.Exists(file)) return null;
            Object asset = ReadAsset(file, Path.GetFileName(path), systemTypeInstance);
            if (asset != null) loaded.Add(asset);
            return asset;
        }

        private static Object ReadAsset(string file, string assetName, Type requested)
        {
            string text = File.ReadAllText(file);
            if (requested == typeof(TextAsset))
            {
                TextAsset textAsset = new TextAsset(text);
                textAsset.name = assetName;
                return textAsset;
            }
            // Text that is not valid JSON makes JsonDocument.Parse throw out of Load here unless a
            // TextAsset was asked for, whereas Unity loads any .json file under Resources as a
            // TextAsset.
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                JsonElement root = doc.RootElement;
                Type type = null;
                JsonElement typeElement;
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out typeElement))
                {
                    type = FindType(typeElement.GetString());
                    if (type == null)
                    {
                        Debug.LogError("Resources.Load: type '" + typeElement.GetString() + "' named in " + file + " was not found.");
                        return null;
                    }
                }
                else if (requested.IsAbstract || requested == typeof(Object))
                {
                    TextAsset textAsset = new TextAsset(text);
                    textAsset.name = assetName;
                    return requested.IsInstanceOfType(textAsset) ? textAsset : null;
                }
                else
                {
                    type = requested;
                }
                // GameObject and Component types log an error and give null here, so prefabs,
                // which Unity loads as GameObject, cannot be loaded through this stub.
                if (!typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract)
                {
                    Debug.LogError("Resources.Load: " + type.FullName + " cannot be loaded from JSON (it must be a ScriptableObject or another asset class).");
                    return null;
                }
                if (!requested.IsAssignableFrom(type)) return null;
                Object asset;
                if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstanceWithoutMessages(type);
                else asset = (Object)SerializationRules.NewInstance(type);
                JsonFill.FillObject(asset, root, 0);
                asset.name = assetName;
                if (asset is ScriptableObject) Engine.SendCreationMessages((ScriptableObject)asset);
                return asset;
            }
        }

        internal static Type FindType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName)) return null;
            Type type = Type.GetType(fullName);
            if (type != null) return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName);
                if (type != null) return type;
            }
            return null;
        }
    }

    /// <summary>Fills serialized fields from JSON (used by Resources.Load).</summary>
    internal static class JsonFill
    {
        internal static void FillObject(object target, JsonElement json, int depth)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            Dictionary<string, FieldInfo> fields = new Dictionary<string, FieldInfo>();
            foreach (FieldInfo f in SerializationRules.GetSerializedFields(target.GetType())) fields[f.Name] = f;
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name == "$type") continue;
                FieldInfo field;
                if (!fields.TryGetValue(property.Name, out field))
                {
                    Debug.LogWarning("Resources.Load: " + target.GetType().Name + " has no serialized field '" + property.Name + "'.");
                    continue;
                }
                field.SetValue(target, Convert(property.Value, field.FieldType, field.GetValue(target), depth));
            }
        }

        private static object Convert(JsonElement json, Type type, object existing, int depth)
        {
            if (json.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum)
            {
                if (json.ValueKind == JsonValueKind.String) return Enum.Parse(type, json.GetString(), true);
                return Enum.ToObject(type, json.GetInt64());
            }
            if (type.IsPrimitive)
            {
                if (json.ValueKind == JsonValueKind.String)
                {
                    return System.Convert.ChangeType(json.GetString(), type, CultureInfo.InvariantCulture);
                }
                if (type == typeof(float)) return json.GetSingle();
                if (type == typeof(double)) return json.GetDouble();
                if (type == typeof(char)) return (char)json.GetInt32();
                return System.Convert.ChangeType(json.GetDecimal(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                List<object> items = ReadArray(json, element, depth);
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            if (SerializationRules.IsList(type))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in ReadArray(json, type.GetGenericArguments()[0], depth)) list.Add(item);
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return json.ValueKind == JsonValueKind.String ? Resources.Load(json.GetString(), type) : null;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return ReadEngineStruct(json, type);
            if (depth >= SerializationRules.MaxDepth) return existing;
            object instance = existing ?? SerializationRules.NewInstance(type);
            FillObject(instance, json, depth + 1);
            return instance;
        }

        private static List<object> ReadArray(JsonElement json, Type element, int depth)
        {
            List<object> items = new List<object>();
            if (json.ValueKind != JsonValueKind.Array) return items;
            foreach (JsonElement item in json.EnumerateArray()) items.Add(Convert(item, element, null, depth + 1));
            return items;
        }

        // Unity structs (Vector3, Color, Rect, LayerMask ...) from {"x":1,"y":2} (their field or
        // property names) or from an array of numbers in declaration order.
        private static object ReadEngineStruct(JsonElement json, Type type)
        {
            object boxed = Activator.CreateInstance(type);
            if (type == typeof(LayerMask))
            {
                int mask = json.ValueKind == JsonValueKind.Number ? json.GetInt32() : json.GetProperty("value").GetInt32();
                return (LayerMask)mask;
            }
            if (json.ValueKind == JsonValueKind.Array)
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                int i = 0;
                foreach (JsonElement item in json.EnumerateArray())
                {
                    if (i >= fields.Length) break;
                    fields[i].SetValue(boxed, System.Convert.ChangeType(item.GetDouble(), fields[i].FieldType, CultureInfo.InvariantCulture));
                    i++;
                }
                return boxed;
            }
            if (json.ValueKind != JsonValueKind.Object) return boxed;
            foreach (JsonProperty property in json.EnumerateObject())
            {
                PropertyInfo p = type.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
                FieldInfo f = type.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                Type valueType = f != null ? f.FieldType : (p != null && p.CanWrite ? p.PropertyType : null);
                if (valueType == null) continue;
                object value = valueType.IsValueType && valueType.Assembly == typeof(Object).Assembly && !valueType.IsPrimitive
                    ? ReadEngineStruct(property.Value, valueType)
                    : System.Convert.ChangeType(property.Value.GetDouble(), valueType, CultureInfo.InvariantCulture);
                if (f != null) f.SetValue(boxed, value);
                else p.SetValue(boxed, value);
            }
            return boxed;
        }
    }
}
