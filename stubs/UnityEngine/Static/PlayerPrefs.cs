// Stand-in for UnityEngine (Unity engine core): PlayerPrefs, kept in a text file (one "type<TAB>key<TAB>value" a line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
    /// <summary>
    /// This stub has no GetFloat, SetFloat, DeleteKey or DeleteAll, all of which Unity's
    /// PlayerPrefs offers.
    /// </summary>
    public static class PlayerPrefs {
        // Default: environment variable GAME_PLAYERPREFS, else playerprefs.txt in the current folder.
        public static string FilePath = DefaultPath();

        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedPath;

        private static string DefaultPath() {
            string env = Environment.GetEnvironmentVariable("GAME_PLAYERPREFS");
            return string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "playerprefs.txt") : env;
        }

        // Stand-in: forget what is in memory and read FilePath again.
        public static void Reload() {
            values.Clear();
            loadedPath = FilePath;
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8)) {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Unescape(parts[1]);
                string val = Unescape(parts[2]);
                switch (parts[0]) {
                    case "int": values[key] = int.Parse(val, CultureInfo.InvariantCulture); break;
                    case "string": values[key] = val; break;
                }
            }
        }

        private static void EnsureLoaded() {
            if (loadedPath != FilePath) Reload();
        }

        public static void Save() {
            EnsureLoaded();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in values) {
                string type, val;
                if (kv.Value is int) { type = "int"; val = ((int)kv.Value).ToString(CultureInfo.InvariantCulture); }
                else { type = "string"; val = (string)kv.Value; }
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        public static bool HasKey(string key) { EnsureLoaded(); return values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) {
            EnsureLoaded();
            object v;
            return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) {
            EnsureLoaded();
            object v;
            return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        private static void Set(string key, object value) {
            if (key == null) throw new ArgumentNullException("key");
            EnsureLoaded();
            values[key] = value;
            // Every set writes the whole file straight away, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        private static string Escape(string s) {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s) {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++) {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                } else {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
