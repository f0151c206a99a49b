// Stand-in for DOTween (DG.Tweening): ShortcutExtensions46, the DOxxx tweens on Unity UI (Image, Text, Slider).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public static class ShortcutExtensions46 {
        public static Tweener DOFade(this Image target, float endValue, float duration) {
            return Fade(target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration) {
            return Fade(target, endValue, duration);
        }

        /// <summary>
        /// snapping is ignored here; DOTween rounds the slider value to integers when it is true.
        /// </summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) {
            return ShortcutExtensions.Create(target, duration, tw => {
                float from = target.value;
                return k => target.value = from + (endValue - from) * k;
            });
        }

        private static Tweener Fade(Graphic target, float endValue, float duration) {
            return ShortcutExtensions.Create(target, duration, tw => {
                float from = target.color.a;
                return k => {
                    Color c = target.color;
                    c.a = from + (endValue - from) * k;
                    target.color = c;
                };
            });
        }
    }
}
