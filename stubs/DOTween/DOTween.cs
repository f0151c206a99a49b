// Stand-in for DOTween (DG.Tweening): DOTween, the tween manager. Playing tweens advance once a frame on
// UnityEngine.Engine.OnFrameUpdate by Time.deltaTime (scaled time).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public static class DOTween {
        public static Ease defaultEaseType = Ease.OutQuad;

        private static readonly List<Tween> active = new List<Tween>();
        private static bool hooked;

        public static Sequence Sequence() {
            var s = new Sequence();
            AddActive(s);
            return s;
        }

        // Kills the tweens (not those nested in a Sequence) whose target is targetOrId; with complete, first
        // sends them to their end (firing OnComplete). Returns how many were killed.
        public static int Kill(object targetOrId, bool complete = false) {
            int count = 0;
            foreach (var t in active.ToArray()) {
                if (t.killed || !ReferenceEquals(t.target, targetOrId)) continue;
                if (complete) t.Complete();
                t.killed = true;
                count++;
            }
            active.RemoveAll(t => t.killed);
            return count;
        }

        internal static void AddActive(Tween t) {
            if (!hooked) {
                hooked = true;
                Engine.OnFrameUpdate += Tick;
            }
            active.Add(t);
        }

        internal static void RemoveActive(Tween t) {
            active.Remove(t);
        }

        private static void Tick() {
            float dt = Time.deltaTime;
            foreach (var t in active.ToArray()) {
                if (t.isSequenced) continue;
                try { t.Update(dt); }
                catch (System.Exception e) { t.killed = true; Engine.Report(e); }
            }
            active.RemoveAll(t => t.killed);
        }
    }
}
