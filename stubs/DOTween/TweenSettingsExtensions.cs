// Stand-in for DOTween (DG.Tweening): TweenSettingsExtensions (settings chained on a tween, Sequence building)
// and TweenExtensions (Play).
namespace DG.Tweening {
    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.easeType = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween {
            // Counts below -1 are kept as given, whereas DOTween stores them as -1 (infinite
            // loops).
            if (!t.isSequenced) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            if (!t.isSequenced) t.delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween {
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }

        // Path tweens: closePath joins the last waypoint back to the start.
        public static Tweener SetOptions(this Tweener t, bool closePath) {
            t.closePath = closePath;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) {
            s.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t) {
            s.Insert(s.LastInsertTime, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval) {
            s.duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) {
            s.InsertCallback(s.duration, callback);
            return s;
        }
    }

    public static class TweenExtensions {
        public static T Play<T>(this T t) where T : Tween {
            // Only the flag is set, even for a killed or nested tween, which DOTween's Play leaves
            // unchanged.
            t.isPlaying = true;
            return t;
        }
    }
}
