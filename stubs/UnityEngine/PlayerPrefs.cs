// Stand-in for Unity's PlayerPrefs: real key/value storage kept in playerprefs.json in
// Application.persistentDataPath, loaded on first use, written on Save() and on quit. Not Unity itself.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        /// <summary>
        /// Calls from any thread are accepted here, one at a time under this lock, whereas Unity
        /// accepts PlayerPrefs calls only from the main thread.
        /// </summary>
        static readonly object gate = new object();
        static Store store;
        static string loadedFrom;

        /// <summary>
        /// Unity keeps these values in a store that depends on the platform, such as the registry
        /// on Windows or a plist on macOS, not in a JSON file under persistentDataPath.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store Data
        {
            get
            {
                if (store != null) return store;
                var path = FilePath;
                try { store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : null; }
                catch (JsonException) { Debug.LogWarning("PlayerPrefs: " + path + " is not readable; starting empty"); }
                store = store ?? new Store();
                loadedFrom = path;
                return store;
            }
        }

        static void Put<T>(System.Func<Store, Dictionary<string, T>> of, string key, T value)
        {
            lock (gate)
            {
                var d = Data;
                d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key);
                of(d)[key] = value;
            }
        }
        static T Get<T>(System.Func<Store, Dictionary<string, T>> of, string key, T defaultValue)
        {
            lock (gate) return of(Data).TryGetValue(key, out var v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) => Put(s => s.ints, key, value);
        public static void SetFloat(string key, float value) => Put(s => s.floats, key, value);
        public static void SetString(string key, string value) => Put(s => s.strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(s => s.ints, key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(s => s.floats, key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(s => s.strings, key, defaultValue);
        public static bool HasKey(string key)
        {
            lock (gate) { var d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
        }
        public static void DeleteKey(string key)
        {
            lock (gate) { var d = Data; d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); }
        }
        public static void DeleteAll() { lock (gate) { Data.ints.Clear(); Data.floats.Clear(); Data.strings.Clear(); } }
        public static void Save() => Flush();

        /// <summary>Writes the values to the file (the player calls this on quit).</summary>
        internal static void Flush()
        {
            lock (gate)
            {
                if (store == null) return;
                var path = loadedFrom ?? FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var tmp = path + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                File.Move(tmp, path, true);
            }
        }

        /// <summary>Forgets the values in memory: the next use reads the file again (tests that change GAME_DATA).</summary>
        internal static void Reload() { lock (gate) { store = null; loadedFrom = null; } }
    }
}
