// Stand-in for Unity (UnityEngine): PlayerPrefs, kept in a file in the persistent data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length != 3)
                            {
                                continue;
                            }
                            string key = Uri.UnescapeDataString(p[1]);
                            string v = Uri.UnescapeDataString(p[2]);
                            values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                                : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                        }
                    }
                }
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(v));
            }
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>
        /// Each Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static int GetInt(string key)
        {
            return Get(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key)
        {
            return Get(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static string GetString(string key)
        {
            return Get(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }
    }
}
