// Stand-in for UnityEngine (Unity engine core): Coroutine and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction {
        internal enum Wait { Frame, Seconds, FixedUpdate, Custom, Routine }

        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal int waitTick;          // Engine tick when the wait began; resumes only in a later phase
        private double resumeAt;
        private CustomYieldInstruction custom;
        private Coroutine inner;
        private List<Coroutine> waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop() {
            done = true;
            owner.coroutines.Remove(this);
        }

        // Finished: routines waiting on this one go on at once (Unity resumes them in the same frame).
        private void Finish() {
            Stop();
            if (waiters == null) return;
            foreach (Coroutine w in waiters) {
                if (!w.done && w.wait == Wait.Routine && w.inner == this && !w.owner.destroyed) w.Advance();
            }
            waiters = null;
        }

        // Whether the wait is over in the given phase.
        internal bool Ready(Wait phase, int tick) {
            if (done || waitTick >= tick) return false;
            switch (wait) {
                case Wait.FixedUpdate: return phase == Wait.FixedUpdate;
                case Wait.Frame: return phase == Wait.Frame;
                case Wait.Seconds: return phase == Wait.Frame && Engine.time >= resumeAt - 1e-6;
                case Wait.Custom: return phase == Wait.Frame && !custom.keepWaiting;
                case Wait.Routine: return false;
            }
            return false;
        }

        // Runs the routine to its next yield.
        internal void Advance() {
            while (!done) {
                IEnumerator top = stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception e) {
                    Engine.Report(e);
                    Stop();
                    return;
                }
                if (!more) {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                waitTick = Engine.tick;
                if (y is WaitForSeconds) {
                    wait = Wait.Seconds;
                    resumeAt = Engine.time + ((WaitForSeconds)y).seconds;
                } else if (y is WaitForFixedUpdate) {
                    wait = Wait.FixedUpdate;
                } else if (y is CustomYieldInstruction) {
                    wait = Wait.Custom;
                    custom = (CustomYieldInstruction)y;
                } else if (y is Coroutine) {
                    inner = (Coroutine)y;
                    if (inner.done) continue;
                    wait = Wait.Routine;
                    if (inner.waiters == null) inner.waiters = new List<Coroutine>();
                    inner.waiters.Add(this);
                } else if (y is IEnumerator) {
                    stack.Push((IEnumerator)y);
                    continue;
                } else {
                    wait = Wait.Frame;
                }
                return;
            }
        }
    }
}
