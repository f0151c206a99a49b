// Stand-in for UnityEngine (Unity engine core): Space (coordinate space for Transform.Translate/Rotate).
namespace UnityEngine {
    public enum Space {
        World = 0,
        Self = 1
    }
}
