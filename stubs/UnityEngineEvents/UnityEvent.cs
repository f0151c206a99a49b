// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent / UnityEvent<T0>.
// Listeners added at run time are not serialized: a cloned component gets an event without them (as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        [NonSerialized] private List<UnityAction> listeners;

        private List<UnityAction> Listeners { get { return listeners ?? (listeners = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        // Listeners added or removed while invoking take effect from the next Invoke (as in Unity).
        public void Invoke() {
            foreach (var call in Listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        [NonSerialized] private List<UnityAction<T0>> listeners;

        private List<UnityAction<T0>> Listeners { get { return listeners ?? (listeners = new List<UnityAction<T0>>()); } }

        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }

        public void Invoke(T0 arg0) {
            foreach (var call in Listeners.ToArray()) call(arg0);
        }
    }
}
