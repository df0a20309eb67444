// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in memory for the run; when the
// environment variable PROGRAM_PLAYER_PREFS names a file, also kept there, as a device keeps them
// between runs of the game (each change is written at once, so a copy that is stopped keeps them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = Load();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (values.Remove(key))
                Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        public static void Save()
        {
            string file = Environment.GetEnvironmentVariable("PROGRAM_PLAYER_PREFS");
            if (string.IsNullOrEmpty(file))
                return;
            // Unity keeps PlayerPrefs in the platform's own store (the registry on Windows, a
            // plist on macOS); here each pair becomes one text line of key, type letter i, f or s,
            // and value, with backslashes and newlines escaped so a value stays on its line.
            File.WriteAllLines(file, values.Select(pair => pair.Key + "\t" + (pair.Value is int ? "i" : pair.Value is float ? "f" : "s") + "\t"
                + Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n")));
        }

        static Dictionary<string, object> Load()
        {
            var loaded = new Dictionary<string, object>();
            string file = Environment.GetEnvironmentVariable("PROGRAM_PLAYER_PREFS");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return loaded;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(new[] { '\t' }, 3);
                string text = parts[2].Replace("\\n", "\n").Replace("\\\\", "\\");
                if (parts[1] == "i")
                    loaded[parts[0]] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (parts[1] == "f")
                    loaded[parts[0]] = float.Parse(text, CultureInfo.InvariantCulture);
                else
                    loaded[parts[0]] = text;
            }
            return loaded;
        }

        static void Set(string key, object value)
        {
            object old;
            if (values.TryGetValue(key, out old) && Equals(old, value))
                return;
            values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
    }
}
