// Stand-in for UnityEngine (Unity engine core): Application. Quit and OpenURL are only counted/recorded.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Application {
        public static int QuitCount;
        public static List<string> OpenedURLs = new List<string>();

        public static void Quit() { QuitCount++; }
        public static void OpenURL(string url) { OpenedURLs.Add(url); }
    }
}
