// Stand-in for the Unity engine: PlayerPrefs, kept in memory and written to PlayerPrefs.json in the
// working folder on Save (read back from it on first use).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unlike Unity, which keeps preferences in a per-platform store, this stub works as
        /// follows: it reads PlayerPrefs.json from the current working folder on first access, and
        /// it rewrites that file only in Save. If the file can't be read, it logs a warning and
        /// starts empty.
        /// </summary>
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                            s_Values[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value;
                }
                catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: can't read " + FilePath + ": " + e.Message); }
                return s_Values;
            }
        }
        /// <summary>Empties the in-memory store without reading the file again (EngineHost.Reset).</summary>
        internal static void ResetMemory() { s_Values = new Dictionary<string, object>(); }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            try { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
            catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: can't write " + FilePath + ": " + e.Message); }
        }
    }
}
