// Stand-in for the anti-cheat preferences library (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs):
// a plain, unobscured key=value text file at FilePath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private static string _filePath = "prefs.txt";
        private static Dictionary<string, string> _values;

        /// <summary>
        /// The prefs file; setting it drops what was read from the old one.
        /// </summary>
        public static string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                _values = null;
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                // The file is loaded on first use and again only after FilePath is set, whereas
                // the library reads each key from the engine's PlayerPrefs.
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(_filePath))
                    {
                        foreach (var line in File.ReadAllLines(_filePath))
                        {
                            int split = line.IndexOf('=');
                            if (split > 0)
                            {
                                // A line with no '=' or with '=' first is skipped, and a later
                                // line with the same key replaces an earlier one.
                                _values[line.Substring(0, split)] = line.Substring(split + 1);
                            }
                        }
                    }
                }
                return _values;
            }
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(_filePath, lines);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            float value;
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            bool value;
            return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public static void SetBool(string key, bool value)
        {
            Set(key, value.ToString());
        }
    }
}
