// Stand-in for UnityStandardAssets.ImageEffects (Unity standard assets): Grayscale camera effect (enabled flag only).
namespace UnityStandardAssets.ImageEffects {
    public class Grayscale : UnityEngine.MonoBehaviour {
    }
}
