// Stand-in for NGUI (global namespace): TweenColor, tweens the color of the UI Graphic (Image, Text) on its GameObject.
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : UITweener {
    public Color from = Color.white;
    public Color to = Color.white;

    public Color value {
        get {
            Graphic g = GetComponent<Graphic>();
            return g != null ? g.color : Color.white;
        }
        set {
            Graphic g = GetComponent<Graphic>();
            if (g != null) g.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        value = Color.Lerp(from, to, factor);
    }
}
