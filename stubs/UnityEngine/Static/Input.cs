// Stand-in for UnityEngine (Unity engine core): Input (keys only) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        // Stand-in: the key counts as released during the next frame.
        public static void PressKey(KeyCode key) { released.Add(key); }

        public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }

        // Called by Engine.Step at the end of a frame.
        internal static void EndFrame() { released.Clear(); }
    }

    public enum KeyCode {
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha5 = 53
    }
}
