// Stand-in for UnityEngine (Unity engine core): Time. The player loop (Engine) sets the clocks.
namespace UnityEngine {
    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Scripts cannot set this in this stub, unlike Unity, where fixedDeltaTime has a public
        /// setter.
        /// </summary>
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
