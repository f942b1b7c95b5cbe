// Stand-in for the game engine's PlayerPrefs (UnityEngine): keyed ints, floats and strings kept in the file
// PlayerPrefs.txt under Application.persistentDataPath (written on Save and when the application quits).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;

        /// <summary>
        /// Unity keeps PlayerPrefs in a store specific to each platform (the registry on Windows),
        /// not in a text file under persistentDataPath.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return _values;
                foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
                    switch (p[0])
                    {
                        case "i": _values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "f": _values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                        case "s": _values[key] = value; break;
                    }
                }
                return _values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value;

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            if (_values == null) return;
            var sb = new StringBuilder();
            foreach (var pair in _values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }
    }
}
