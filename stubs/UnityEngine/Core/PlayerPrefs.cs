// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in PlayerPrefs.json in persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Small key/value store written through to a file in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            // Each Set writes the whole file at once, and so do DeleteKey and DeleteAll, while
            // Unity keeps changes in memory until Save is called or the application quits.
            Save();
        }

        internal static void Clear()
        {
            values = null;
        }
    }
}
