// Stand-in for UnityEngine (Unity engine core): Debug. Messages are kept in Debug.Logged; the host prints them.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Debug {
        public static List<string> Logged = new List<string>();

        public static void Log(object message) { Logged.Add("[Log] " + Text(message)); }
        public static void LogWarning(object message) { Logged.Add("[Warning] " + Text(message)); }
        public static void LogError(object message) { Logged.Add("[Error] " + Text(message)); }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
