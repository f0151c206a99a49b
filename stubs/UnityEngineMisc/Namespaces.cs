// Stand-in for namespaces the scripts import without using any of their types: UnityEngine.AI (Unity navigation)
// and FdUnitySDK (an outside SDK). A namespace exists in a referenced assembly only through a type, hence the markers.
namespace UnityEngine.AI {
    public static class NavMeshNamespaceMarker {
    }
}

namespace FdUnitySDK {
    public static class FdUnitySDKNamespaceMarker {
    }
}
