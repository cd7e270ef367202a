// Stand-in of Unity's PlayerPrefs (part of the Unity engine stand-in): kept as JSON in Host.PlayerPrefsFile
// (written at each change, so a restart keeps the values), in memory only when that is null.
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
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;
        static string loadedFrom;

        static Store S
        {
            get
            {
                if (store != null && loadedFrom == Host.PlayerPrefsFile) return store;
                loadedFrom = Host.PlayerPrefsFile;
                store = null;
                if (loadedFrom != null && File.Exists(loadedFrom))
                    try { store = JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)); }
                    catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return store ??= new Store();
            }
        }

        internal static void Forget() { store = null; loadedFrom = null; }

        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Every Set writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Save(); }
        static void Remove(string key) { S.ints.Remove(key); S.strings.Remove(key); }

        public static void Save()
        {
            var s = S;
            if (loadedFrom == null) return;
            var dir = Path.GetDirectoryName(Path.GetFullPath(loadedFrom));
            Directory.CreateDirectory(dir);
            string tmp = loadedFrom + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, loadedFrom, true);
        }
    }
}
