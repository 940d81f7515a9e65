// Part of the stand-in for Unity's engine: PlayerPrefs, kept in a file under the persistent data path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> sPrefs;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        // One line per key: type (i, f, s), key and value, the last two escaped.
        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (sPrefs != null)
                    return sPrefs;
                sPrefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3)
                            continue;
                        string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
                        if (p[0] == "i")
                            sPrefs[key] = int.Parse(value, CultureInfo.InvariantCulture);
                        else if (p[0] == "f")
                            sPrefs[key] = float.Parse(value, CultureInfo.InvariantCulture);
                        else
                            sPrefs[key] = value;
                    }
                }
                return sPrefs;
            }
        }

        private static void Set(string key, object value)
        {
            Prefs[key] = value;
            // Every set rewrites the whole file at once, while Unity keeps changes in memory until
            // Save or quit.
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Prefs.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        private static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Prefs)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }
    }
}
