// Stand-in for UnityEngine (Unity engine core): PlayerPrefs, a key/value store saved to a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Int, float and string values by key, loaded from PlayerPrefs.json in the persistent data
    /// folder on first use and written back by Save (and on quit).
    /// </summary>
    public sealed class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store s_Store;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Values
        {
            get
            {
                if (s_Store == null)
                {
                    s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return s_Store;
            }
        }

        /// <summary>Forgets the loaded values (EngineHost.Reset); the next use reads the file again.</summary>
        internal static void ClearCache()
        {
            s_Store = null;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Values.Ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Values.Floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Values.Strings[key] = value;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Values.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return Values.Floats.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
        }

        public static void DeleteAll()
        {
            s_Store = new Store();
        }

        /// <summary>Writes every value to the file.</summary>
        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void Remove(string key)
        {
            Values.Ints.Remove(key);
            Values.Floats.Remove(key);
            Values.Strings.Remove(key);
        }
    }
}
