// Stand-in for UnityEngine.PlayerPrefs: int, float and string values by key, kept in memory and written
// to playerprefs.json in Application.persistentDataPath on every change and on Save. Host.Reset reloads
// them from the (new) persistent folder, so a new folder starts empty and an existing one restores.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static Store _s = new Store();
        static readonly object _lock = new object();

        static PlayerPrefs() { Host.OnReset += Load; Load(); }

        public static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        /// <summary>Reads the values saved in the current persistent data folder (none when it has no file).</summary>
        public static void Load()
        {
            lock (_lock)
            {
                _s = new Store();
                if (File.Exists(FilePath))
                    _s = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), Opt) ?? new Store();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(_s, Opt));
            }
        }

        static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            lock (_lock)
            {
                _s.Ints.Remove(key); _s.Floats.Remove(key); _s.Strings.Remove(key);
                d[key] = value;
            }
            Save();
        }

        static T Get<T>(Dictionary<string, T> d, string key, T def) { lock (_lock) return d.TryGetValue(key, out var v) ? v : def; }

        public static void SetInt(string key, int value) => Set(_s.Ints, key, value);
        public static void SetFloat(string key, float value) => Set(_s.Floats, key, value);
        public static void SetString(string key, string value) => Set(_s.Strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(_s.Ints, key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(_s.Floats, key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(_s.Strings, key, defaultValue);
        public static bool HasKey(string key) { lock (_lock) return _s.Ints.ContainsKey(key) || _s.Floats.ContainsKey(key) || _s.Strings.ContainsKey(key); }
        public static void DeleteAll() { lock (_lock) _s = new Store(); Save(); }
    }
}
