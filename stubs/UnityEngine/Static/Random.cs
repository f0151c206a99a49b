// Stand-in for UnityEngine (Unity engine core): Random (seedable with InitState).
namespace UnityEngine {
    public static class Random {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value { get { return rng.Next(0x1000001) / (float)0x1000000; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max excluded; min when min == max; with min > max the result lies in (max, min].
        public static int Range(int min, int max) {
            if (min < max) return min + (int)(rng.NextDouble() * ((long)max - min));
            if (min > max) return min - (int)(rng.NextDouble() * ((long)min - max));
            return min;
        }

        public static Vector2 insideUnitCircle {
            get {
                while (true) {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }
    }
}
