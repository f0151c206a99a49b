// Stand-in for UnityEngine (Unity engine core): MonoBehaviour (coroutines, Invoke; messages are sent by Engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// This stub has no InvokeRepeating, IsInvoking or StopCoroutine, all of which Unity's
    /// MonoBehaviour offers.
    /// </summary>
    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken, live, started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<Engine.Invocation> invokes = new List<Engine.Invocation>();
        [NonSerialized] internal Engine.Messages messages;

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopAllCoroutines() {
            foreach (Coroutine co in coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time) {
            invokes.Add(new Engine.Invocation(methodName, Engine.time + time));
            Engine.Invoking(this);
        }

        public void CancelInvoke() { invokes.Clear(); }

        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
    }
}
