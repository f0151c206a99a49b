// Stand-in for NGUI (global namespace): TweenAlpha, tweens the alpha of the UI Graphic (Image, Text) on its GameObject.
using UnityEngine;
using UnityEngine.UI;

public class TweenAlpha : UITweener {
    public float from = 1f;
    public float to = 1f;

    public float value {
        get {
            Graphic g = GetComponent<Graphic>();
            return g != null ? g.color.a : 1f;
        }
        set {
            Graphic g = GetComponent<Graphic>();
            if (g != null) {
                Color c = g.color;
                c.a = value;
                g.color = c;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        value = Mathf.Lerp(from, to, factor);
    }
}
