// Stand-in for Unity's PlayerPrefs: typed values kept in PlayerPrefs.json in Application.persistentDataPath,
// written by Save and when the application quits.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Store store;

        private static string loadedFrom;

        private static Store Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                // When Application.persistentDataPath changes, the values are reloaded from the
                // file under the new path and any values not yet saved are dropped. Unity's own
                // store does not live under persistentDataPath.
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                    loadedFrom = path;
                }

                return store;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.Ints.ContainsKey(key) || Values.Floats.ContainsKey(key) || Values.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Ints.Remove(key);
            Values.Floats.Remove(key);
            Values.Strings.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Ints.Clear();
            Values.Floats.Clear();
            Values.Strings.Clear();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.Ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.Floats.TryGetValue(key, out float value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.Strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            Values.Ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            DeleteKey(key);
            Values.Floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            Values.Strings[key] = value ?? string.Empty;
        }

        public static void Save()
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
        }

        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();

            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();

            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }
    }
}
