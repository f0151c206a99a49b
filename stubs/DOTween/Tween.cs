// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence. A tween starts playing when created, reads its
// start value when its delay has passed, and is advanced by DOTween each frame (Engine.OnFrameUpdate, Time.deltaTime).
using System;
using System.Collections.Generic;

namespace DG.Tweening {
    public abstract class Tween {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;                 // -1: infinite
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal bool autoKill = true;
        internal TweenCallback onComplete;

        internal bool isSequenced;
        internal bool isPlaying = true;
        internal bool killed;
        internal bool started;
        internal bool completed;
        private float elapsedDelay;
        private float position;                 // time played since the delay ended, all loops together

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        // A tween whose target object was destroyed stops without touching it.
        internal bool IsTargetGone {
            get {
                var o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        internal void Update(float dt) {
            if (killed || completed || !isPlaying) return;
            if (IsTargetGone) { killed = true; return; }
            if (elapsedDelay < delay) {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            Goto(position + dt);
            if (completed && autoKill) killed = true;
        }

        // Jumps to the end (not for infinite loops) and fires OnComplete.
        internal void Complete() {
            if (killed || completed || loops < 0) return;
            elapsedDelay = delay;
            Goto(FullDuration);
        }

        internal void Goto(float pos) {
            if (!started) {
                started = true;
                Startup();
            }
            position = pos;
            bool done = loops >= 0 && pos >= FullDuration - 1e-5f;   // frame times add up with rounding errors
            int loop;
            float u;
            if (done) {
                loop = Math.Max(loops, 1) - 1;
                u = 1f;
            }
            else if (duration <= 0f) {
                loop = 0;
                u = 1f;
            }
            else {
                loop = (int)Math.Floor(pos / duration);
                u = (pos - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) u = 1f - u;
            Apply(u, loop);
            if (done && !completed) {
                completed = true;
                if (onComplete != null) onComplete();
            }
        }

        internal abstract void Startup();
        internal abstract void Apply(float u, int loop);

        /// <summary>
        /// Only the five eases in this stub's Ease enum have curves; DOTween's Ease has many more,
        /// such as the sine, back, elastic and bounce families.
        /// </summary>
        internal static float Evaluate(Ease ease, float t) {
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InCubic: return t * t * t;
                case Ease.InOutCubic:
                    if (t < 0.5f) return 4f * t * t * t;
                    t = 2f * t - 2f;
                    return 0.5f * (t * t * t + 2f);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    if (t < 0.5f) return 0.5f * (float)Math.Pow(2, 10 * (2f * t - 1f));
                    return 0.5f * (2f - (float)Math.Pow(2, -10 * (2f * t - 1f)));
            }
            return t;
        }
    }

    // A tween of one value: setup reads the start value (at startup) and returns the setter for an eased factor.
    public class Tweener : Tween {
        private readonly Func<Tweener, Action<float>> setup;
        private Action<float> setter;
        internal bool closePath;

        internal Tweener(object target, float duration, Func<Tweener, Action<float>> setup) {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            easeType = DOTween.defaultEaseType;
        }

        internal override void Startup() { setter = setup(this); }

        internal override void Apply(float u, int loop) {
            if (IsTargetGone) return;
            setter(Evaluate(easeType, u));
        }
    }

    public sealed class Sequence : Tween {
        private sealed class Entry {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float lastInsertTime;
        private int currentLoop;

        internal Sequence() {
            easeType = Ease.Linear;
        }

        internal void Insert(float atPosition, Tween t) {
            DOTween.RemoveActive(t);
            t.isSequenced = true;
            t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            atPosition += t.delay;
            t.delay = 0f;
            lastInsertTime = atPosition;
            entries.Add(new Entry { time = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
        }

        internal void InsertCallback(float atPosition, TweenCallback callback) {
            entries.Add(new Entry { time = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
        }

        internal float LastInsertTime { get { return lastInsertTime; } }

        internal override void Startup() { }

        internal override void Apply(float u, int loop) {
            if (loop != currentLoop) {
                currentLoop = loop;
                foreach (var e in entries) {
                    e.done = false;
                    if (e.tween != null) e.tween.completed = false;
                }
            }
            float t = Evaluate(easeType, u) * duration;
            foreach (var e in entries) {
                if (e.done || killed) continue;
                if (e.callback != null) {
                    if (t >= e.time) {
                        e.done = true;
                        e.callback();
                    }
                }
                else if (t >= e.time || e.tween.started) {
                    if (e.tween.IsTargetGone) continue;
                    e.tween.Goto(Math.Max(0f, Math.Min(t - e.time, e.tween.FullDuration)));
                    e.done = e.tween.completed;
                }
            }
        }
    }
}
