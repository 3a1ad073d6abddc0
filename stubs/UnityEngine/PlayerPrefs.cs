// Stand-in for the Unity engine (part: PlayerPrefs): kept in PlayerPrefs.json in EngineHost.SaveFolder, written on
// every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> s_values;
        private static readonly object s_lock = new object();

        private static string FilePath { get { return Path.Combine(EngineHost.SaveFolder, "PlayerPrefs.json"); } }

        internal static void Reload() { lock (s_lock) s_values = null; }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, JsonElement>();
                try
                {
                    if (File.Exists(FilePath))
                        s_values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? s_values;
                }
                catch (Exception e)
                {
                    Debug.LogError("PlayerPrefs: cannot read " + FilePath + ": " + e.Message);
                }
                return s_values;
            }
        }

        private static void Set(string key, object value)
        {
            lock (s_lock)
            {
                Values[key] = JsonSerializer.SerializeToElement(value);
                // Unity keeps a changed preference in memory and writes it to disk on
                // PlayerPrefs.Save or when the application quits; this stub writes the whole file
                // before Set returns.
                Write();
            }
        }

        private static void Write()
        {
            Directory.CreateDirectory(EngineHost.SaveFolder);
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s_values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, FilePath, true);
        }

        private static bool TryGet(string key, JsonValueKind kind, out JsonElement e)
        {
            lock (s_lock) return Values.TryGetValue(key, out e) && e.ValueKind == kind;
        }

        /// <summary>Strings are stored as plain JSON strings.</summary>
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return TryGet(key, JsonValueKind.String, out JsonElement e) ? e.GetString() : defaultValue; }

        public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            lock (s_lock)
            {
                if (Values.Remove(key)) Write();
            }
        }
    }
}
