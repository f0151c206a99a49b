// Stand-in for UnityEngine (Unity engine core): Canvas (type only; the UI is not drawn).
namespace UnityEngine {
    public class Canvas : Behaviour { }
}
