// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Player preferences (string and int values by key), kept in
    /// Application.persistentDataPath/PlayerPrefs.json. The file is read again when the data path
    /// or the file's write time differs from the last read or write (so a file changed or removed
    /// by someone else is seen), and written on every change and on Save. A key holds one type: a
    /// Get of another type gives the default, as in Unity.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object s_Lock = new object();
        private static string s_LoadedDir;
        private static DateTime s_LoadedStamp;
        private static Store s_Store = new Store();
        private static readonly JsonSerializerOptions s_Indented = new JsonSerializerOptions { WriteIndented = true };

        /// <summary>The file's shape.</summary>
        private class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
            {
                string value;
                return Current().strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Store store = Current();
                RemoveKey(store, key);
                store.strings[key] = value ?? string.Empty;
                Write();
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (s_Lock)
            {
                int value;
                return Current().ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                Store store = Current();
                RemoveKey(store, key);
                store.ints[key] = value;
                Write();
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store store = Current();
                return store.strings.ContainsKey(key) || store.ints.ContainsKey(key);
            }
        }

        /// <summary>Writes the file (it is also written on every change).</summary>
        public static void Save()
        {
            lock (s_Lock)
            {
                Current();
                Write();
            }
        }

        private static void RemoveKey(Store store, string key)
        {
            store.strings.Remove(key);
            store.ints.Remove(key);
        }

        /// <summary>The values of the current data path, read from its file when the path or the file changed.</summary>
        private static Store Current()
        {
            string dir = Application.persistentDataPath;
            string path = Path.Combine(dir, FileName);
            DateTime stamp = File.GetLastWriteTimeUtc(path);
            if (dir != s_LoadedDir || stamp != s_LoadedStamp)
            {
                s_LoadedDir = dir;
                s_LoadedStamp = stamp;
                s_Store = new Store();
                if (File.Exists(path))
                {
                    try
                    {
                        s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
                        s_Store.strings = s_Store.strings ?? new Dictionary<string, string>();
                        s_Store.ints = s_Store.ints ?? new Dictionary<string, int>();
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("PlayerPrefs: unreadable " + path + ", starting empty: " + e.Message);
                        s_Store = new Store();
                    }
                }
            }
            return s_Store;
        }

        private static void Write()
        {
            Directory.CreateDirectory(s_LoadedDir);
            string path = Path.Combine(s_LoadedDir, FileName);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s_Store, s_Indented));
            File.Move(tmp, path, true);
            s_LoadedStamp = File.GetLastWriteTimeUtc(path);
        }
    }
}
