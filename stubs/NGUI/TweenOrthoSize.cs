// Stand-in for NGUI (global namespace): TweenOrthoSize, tweens Camera.orthographicSize of the camera on its GameObject.
using UnityEngine;

public class TweenOrthoSize : UITweener {
    public float from = 1f;
    public float to = 1f;

    public float value {
        get {
            Camera cam = GetComponent<Camera>();
            // Without a Camera this stub reads 0 and ignores writes, where NGUI would throw.
            return cam != null ? cam.orthographicSize : 0f;
        }
        set {
            Camera cam = GetComponent<Camera>();
            if (cam != null) cam.orthographicSize = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenOrthoSize Begin(GameObject go, float duration, float to) {
        TweenOrthoSize comp = Begin<TweenOrthoSize>(go, duration);
        comp.from = comp.value;
        comp.to = to;
        if (duration <= 0f) {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
