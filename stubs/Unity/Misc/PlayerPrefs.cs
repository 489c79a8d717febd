// Stand-in for Unity (PlayerPrefs): ints and floats kept in StandIn.persistentDataPath/prefs.txt
// (one "key<TAB>int|float<TAB>value" line each), read on first use and written by Save().
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath => Path.Combine(StandIn.persistentDataPath, "prefs.txt");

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
                            string[] parts = line.Split('\t');
                            if (parts[1] == "int")
                                values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                            else
                                values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                        }
                    }
                }
                return values;
            }
        }

        /// <summary>Extra: forgets the loaded values so the next use reads prefs.txt again (StandIn.Reset).</summary>
        internal static void ClearCache()
        {
            values = null;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        /// <summary>
        /// Unity also offers GetFloat(key) with 0 as the default; here the default must always be
        /// passed.
        /// </summary>
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is float f ? f : defaultValue;
        }

        /// <summary>
        /// Nothing reaches prefs.txt until Save is called, while Unity also writes PlayerPrefs
        /// itself when the application quits.
        /// </summary>
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : "float";
                lines.Add(pair.Key + "\t" + type + "\t" + ((System.IFormattable)pair.Value).ToString(null, CultureInfo.InvariantCulture));
            }
            Directory.CreateDirectory(StandIn.persistentDataPath);
            File.WriteAllLines(FilePath, lines);
        }
    }
}
