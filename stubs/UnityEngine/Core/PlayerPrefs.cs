// Stand-in for Unity's UnityEngine.PlayerPrefs: typed keys kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object sync = new object();
        static Store store;
        static string loadedFrom;

        // Loaded lazily, and again when persistentDataPath has changed.
        static Store Data
        {
            get
            {
                // Unity keeps these values in platform storage, such as the registry on Windows,
                // but this stub keeps them in one JSON file under persistentDataPath.
                var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(s => s.Ints, key, defaultValue); }

        public static float GetFloat(string key, float defaultValue = 0f) { return Get(s => s.Floats, key, defaultValue); }

        public static string GetString(string key, string defaultValue = "") { return Get(s => s.Strings, key, defaultValue); }

        public static void SetInt(string key, int value) { Set(s => s.Ints, key, value); }

        public static void SetFloat(string key, float value) { Set(s => s.Floats, key, value); }

        public static void SetString(string key, string value) { Set(s => s.Strings, key, value ?? ""); }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Data.Ints.Remove(key);
                Data.Floats.Remove(key);
                Data.Strings.Remove(key);
                Save();
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Data.Ints.Clear();
                Data.Floats.Clear();
                Data.Strings.Clear();
                Save();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                var json = JsonSerializer.Serialize(Data);
                File.WriteAllText(loadedFrom, json);
            }
        }

        static T Get<T>(System.Func<Store, Dictionary<string, T>> table, string key, T defaultValue)
        {
            lock (sync)
            {
                T value;
                return table(Data).TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        static void Set<T>(System.Func<Store, Dictionary<string, T>> table, string key, T value)
        {
            lock (sync)
            {
                DeleteKey(key);
                table(Data)[key] = value;
                // Every Set call writes the whole file straight away. Unity holds changes in
                // memory until Save is called or the application quits.
                Save();
            }
        }

        internal static void Reset()
        {
            lock (sync)
            {
                store = null;
                loadedFrom = null;
            }
        }
    }
}
