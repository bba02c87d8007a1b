// Stands in for the Unity engine: PlayerPrefs (kept in playerprefs.json in Application.persistentDataPath).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Each change is written to the file at once (the game never calls Save itself);
    /// Engine.Reset reloads the cache from the file.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path) Reload(path);
                return values;
            }
        }

        internal static void Reload() { values = null; loadedFrom = null; }

        static void Reload(string path)
        {
            values = new Dictionary<string, JsonElement>();
            loadedFrom = path;
            if (!File.Exists(path)) return;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        values[p.Name] = p.Value.Clone();
            }
            catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue;
        }
        public static void SetInt(string key, int value) { Set(key, value); }


        public static void Save()
        {
            Dictionary<string, JsonElement> v = Values;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(v, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
