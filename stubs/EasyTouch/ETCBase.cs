// Stand-in for EasyTouch Controls (global namespace): ETCBase, the base of ETCJoystick and ETCButton.
using UnityEngine;

public abstract class ETCBase : MonoBehaviour {
    private Canvas rootCanvas;

    // The outermost Canvas above this control (active or not).
    public Canvas cachedRootCanvas {
        get {
            if (rootCanvas == null) {
                for (Transform t = transform; t != null; t = t.parent) {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) rootCanvas = c;
                }
            }
            return rootCanvas;
        }
    }
}
