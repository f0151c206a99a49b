// Stand-in for DOTween (DG.Tweening): ShortcutExtensions, the DOxxx tweens on Transform and Camera (target = the component).
using UnityEngine;

namespace DG.Tweening {
    public static class ShortcutExtensions {
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) {
            return Create(target, duration, tw => {
                float from = target.orthographicSize;
                return k => target.orthographicSize = from + (endValue - from) * k;
            });
        }

        /// <summary>
        /// snapping is ignored in this stub; in DOTween, true rounds every tweened value to an
        /// integer.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return Create(target, duration, tw => {
                Vector3 from = target.position;
                return k => target.position = Vector3.LerpUnclamped(from, endValue, k);
            });
        }

        /// <summary>
        /// snapping is ignored here as well, unlike DOTween, which rounds the tweened values to
        /// integers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return Create(target, duration, tw => {
                Vector3 from = target.localPosition;
                return k => target.localPosition = Vector3.LerpUnclamped(from, endValue, k);
            });
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) {
            return Create(target, duration, tw => {
                Quaternion from = target.localRotation;
                Quaternion to = Quaternion.Euler(endValue);
                return k => target.localRotation = Quaternion.SlerpUnclamped(from, to, k);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return Create(target, duration, tw => {
                Vector3 from = target.localScale;
                return k => target.localScale = Vector3.LerpUnclamped(from, endValue, k);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
            return Create(target, duration, tw => {
                float from = target.localScale.y;
                return k => {
                    Vector3 s = target.localScale;
                    s.y = from + (endValue - from) * k;
                    target.localScale = s;
                };
            });
        }

        // Moves to endValue with numJumps parabolic hops of height jumpPower above the straight line.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) {
            if (numJumps < 1) numJumps = 1;
            // snapping is not used for the jump either, while DOTween would round the position to
            // integers.
            Tweener move = Create(target, duration, tw => {
                Vector3 from = target.position;
                return k => {
                    Vector3 p = Vector3.LerpUnclamped(from, endValue, k);
                    float f = k * numJumps;
                    f -= Mathf.Floor(f);
                    if (k < 1f) p.y += jumpPower * 4f * f * (1f - f);
                    target.position = p;
                };
            });
            return DOTween.Sequence().Append(move).SetTarget(target);
        }

        // Moves along a Catmull-Rom curve from the current local position through path (at constant speed).
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom,
                                          PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) {
            // gizmoColor is not used here, whereas DOTween draws the path gizmo in that colour in
            // the editor's Scene view.
            return Create(target, duration, tw => {
                var curve = new CatmullRomPath(target.localPosition, path, tw.closePath, resolution);
                return k => target.localPosition = curve.PointAt(k);
            });
        }

        public static int DOKill(this Component target, bool complete = false) {
            return DOTween.Kill(target, complete);
        }

        internal static Tweener Create(object target, float duration, System.Func<Tweener, System.Action<float>> setup) {
            var t = new Tweener(target, duration, setup);
            DOTween.AddActive(t);
            return t;
        }
    }
}
