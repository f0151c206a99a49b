// Stand-in for UnityEngine (Unity engine core): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    /// <summary>
    /// Keeps an object's components in a list whose first entry is its own Transform and registers
    /// each new object with Engine. Component queries walk that list and the transform hierarchy,
    /// skipping destroyed components. Unlike Unity, tag and layer are plain fields that accept any
    /// string and any number. Unity throws for an undefined tag and refuses layers outside 0 to 31.
    /// </summary>
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefabRoot;
        private bool active = true;
        private Transform trans;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) {
            this.name = name;
            trans = new Transform();
            trans.gameObject = this;
            components.Add(trans);
            Engine.Register(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get {
                for (Transform t = trans; t != null; t = t.parent) {
                    if (!t.gameObject.active) return false;
                }
                return true;
            }
        }

        // Asset (Engine.AsPrefab) or a child of one.
        internal bool IsAsset {
            get {
                for (Transform t = trans; t != null; t = t.parent) {
                    if (t.gameObject.isPrefabRoot) return true;
                }
                return false;
            }
        }

        public void SetActive(bool value) {
            if (active == value) return;
            active = value;
            if (!value) {
                foreach (Collider c in GetComponentsInChildren<Collider>(true)) Physics.Forget(c);
            }
            Engine.RefreshTree(this);
        }

        internal void SetActiveQuiet(bool value) { active = value; }

        // Components -------------------------------------------------------------------------------------------------
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            if (type == typeof(Transform)) return trans;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Cloner.FillSerializedDefaults(c);
            components.Add(c);
            Engine.Added(c, true);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) {
            foreach (Component c in components) {
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() {
            List<T> result = new List<T>();
            foreach (Component c in components) {
                if (c is T && !c.destroyed) result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive) {
            List<Component> found = new List<Component>();
            Collect(type, includeInactive, found, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            List<Component> found = new List<Component>();
            Collect(typeof(T), includeInactive, found, false);
            T[] result = new T[found.Count];
            for (int i = 0; i < found.Count; i++) result[i] = (T)(object)found[i];
            return result;
        }

        private bool Collect(Type type, bool includeInactive, List<Component> found, bool first) {
            if (!includeInactive && !activeInHierarchy) return false;
            foreach (Component c in components) {
                if (type.IsInstanceOfType(c) && !c.destroyed) {
                    found.Add(c);
                    if (first) return true;
                }
            }
            foreach (Transform child in trans.children) {
                if (child.gameObject.Collect(type, includeInactive, found, first) && first) return true;
            }
            return false;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type) {
            for (Transform t = trans; t != null; t = t.parent) {
                if (!t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
    }
}
