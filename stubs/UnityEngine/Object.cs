// Stand-in for UnityEngine (Unity engine core): Object (fake null, Instantiate, Destroy, FindObjectOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        private static int nextId;
        private int instanceId = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objName;

        public virtual string name {
            get { return objName; }
            set { objName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        // Field-by-field copy with its own identity (Instantiate of non-GameObject assets).
        internal Object CloneFresh() {
            Object o = (Object)MemberwiseClone();
            o.instanceId = ++nextId;
            return o;
        }

        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// Unity's Equals also counts two distinct destroyed objects as equal, as its == does; here
        /// a destroyed object equals only itself or null.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return instanceId; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // Instantiate ------------------------------------------------------------------------------------------------
        public static Object Instantiate(Object original) { return Cloner.CloneObject(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) {
            return Cloner.CloneObject(original, parent, instantiateInWorldSpace, null);
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Cloner.CloneObject(original, null, true, new InstantiatePose(position, rotation));
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) {
            return Cloner.CloneObject(original, parent, true, new InstantiatePose(position, rotation));
        }
        // Plain GameObject form (PoolManager's SpawnPool uses it).
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            return (GameObject)Cloner.CloneObject(original, null, true, new InstantiatePose(position, rotation));
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Instantiate((Object)original, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        // Destroy ----------------------------------------------------------------------------------------------------
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        // Find -------------------------------------------------------------------------------------------------------
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)found[i];
            return result;
        }
        public static Object FindObjectOfType(Type type) {
            Object[] found = Find(type, true);
            return found.Length > 0 ? found[0] : null;
        }
        public static Object[] FindObjectsOfType(Type type) { return Find(type, false); }

        private static Object[] Find(Type type, bool first) {
            List<Object> result = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects()) {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { result.Add(go); if (first) break; continue; }
                foreach (Component c in go.components) {
                    if (type.IsInstanceOfType(c)) { result.Add(c); if (first) break; }
                }
                if (first && result.Count > 0) break;
            }
            return result.ToArray();
        }
    }

    internal struct InstantiatePose {
        public Vector3 position;
        public Quaternion rotation;
        public InstantiatePose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    }
}
