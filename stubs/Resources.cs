// Stand-in for Unity's Resources: an asset is a JSON file at its Resources path plus ".json" under
// Resources/ beside the build. The file names its class in "class"; fields go by their C# names; a
// reference to another asset is that asset's path; a Sprite or AudioClip is a name, which becomes a
// blank placeholder of that name; enums go by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly JsonElement none = JsonDocument.Parse("[]").RootElement;

        /// <summary>
        /// The same object for the same path; null where no file is.
        /// </summary>
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object cached))
            {
                return cached;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (File.Exists(file))
            {
                JsonElement json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
                string className = json.GetProperty("class").GetString();
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null);
                Object asset = (Object)Activator.CreateInstance(type);
                asset.name = Path.GetFileName(path);
                loaded[path] = asset;
                Fill(asset, json);
            }
            return loaded.GetValueOrDefault(path);
        }

        /// <summary>
        /// Sets each public field from the property of its name; a list or array with none is empty,
        /// as Unity leaves it.
        /// </summary>
        private static void Fill(object target, JsonElement json)
        {
            foreach (FieldInfo field in target.GetType().GetFields())
            {
                bool many = typeof(IList).IsAssignableFrom(field.FieldType);
                if (json.TryGetProperty(field.Name, out JsonElement value))
                {
                    field.SetValue(target, Read(value, field.FieldType));
                }
                else if (many && field.GetValue(target) == null)
                {
                    field.SetValue(target, Read(none, field.FieldType));
                }
            }
        }

        private static object Read(JsonElement json, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return Load(json.GetString());
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object placeholder = (Object)Activator.CreateInstance(type);
                placeholder.name = json.GetString();
                return placeholder;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, json.GetString());
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                Array items = Array.CreateInstance(itemType, json.GetArrayLength());
                int index = 0;
                foreach (JsonElement item in json.EnumerateArray())
                {
                    items.SetValue(Read(item, itemType), index++);
                }
                return type.IsArray ? items : Activator.CreateInstance(type, items);
            }
            if (json.ValueKind == JsonValueKind.Object)
            {
                object value = Activator.CreateInstance(type);
                Fill(value, json);
                return value;
            }
            return json.Deserialize(type);
        }
    }
}
