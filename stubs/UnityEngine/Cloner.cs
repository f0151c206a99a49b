// Stand-in for Unity's serialization as Instantiate uses it: copies public and [SerializeField] fields (and, in stand-in
// types, public auto-properties), deep-copying [Serializable] classes, arrays and List<>; references to objects inside
// the cloned hierarchy are re-pointed to the clones. Other fields keep the values their constructors give them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    internal static class Cloner {
        /// <summary>
        /// Nesting of arrays, lists and [Serializable] classes stops at 7 levels here, and a deeper
        /// field keeps what its constructor gives it (or stays null), whereas Unity's serialization
        /// limit is 10 levels.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        private sealed class RefComparer : IEqualityComparer<Object> {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        internal static Object CloneObject(Object original, Transform parent, bool worldStays, InstantiatePose? pose) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null) {
                Material mat = original as Material;
                Object copy = mat != null ? new Material(mat) : original.CloneFresh();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (srcGo == null) srcGo = srcComp.gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CopyTree(srcGo, null, map, pairs);
            clone.name = srcGo.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);

            // Unity: the original's world pose, or its local pose under a parent unless in world space, or the given pose.
            Transform t = clone.transform;
            if (parent != null) t.SetParentQuiet(parent, false);
            if (pose.HasValue) {
                t.position = pose.Value.position;
                t.rotation = pose.Value.rotation;
            } else if (parent == null || worldStays) {
                t.position = srcGo.transform.position;
                t.rotation = srcGo.transform.rotation;
            }
            Engine.RefreshTree(clone);
            return srcComp != null ? map[srcComp] : clone;
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map,
                List<KeyValuePair<Component, Component>> pairs) {
            GameObject dst = new GameObject(src.name);
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.SetActiveQuiet(src.activeSelf);
            Transform st = src.transform, dt = dst.transform;
            if (parent != null) dt.SetParentQuiet(parent, false);
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.components) {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                Behaviour sb = c as Behaviour;
                if (sb != null) ((Behaviour)n).enabledFlag = sb.enabledFlag;
                dst.components.Add(n);
                Engine.Added(n, false);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.children) CopyTree(child.gameObject, dt, map, pairs);
            return dst;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
            foreach (FieldInfo f in Serialized(src.GetType())) {
                object v;
                if (TryCopy(f.FieldType, f.GetValue(src), map, 0, out v)) f.SetValue(dst, v);
            }
        }

        // A new component as a scene would give it: null [Serializable] class fields, arrays and lists are created.
        internal static void FillSerializedDefaults(object obj) { FillDefaults(obj, 0); }

        private static void FillDefaults(object obj, int depth) {
            foreach (FieldInfo f in Serialized(obj.GetType())) {
                Type ft = f.FieldType;
                if (f.GetValue(obj) != null || ft.IsValueType || typeof(Object).IsAssignableFrom(ft)) continue;
                object v;
                if (TryCopy(ft, null, null, depth, out v)) f.SetValue(obj, v);
            }
        }

        private static bool IsBaseEngineType(Type t) {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(object);
        }

        private static FieldInfo[] Serialized(Type type) {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = type; t != null && !IsBaseEngineType(t); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool autoProp = t.Assembly == stubs && f.Name.EndsWith(">k__BackingField") && IsPublicProperty(t, f.Name);
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || autoProp) list.Add(f);
                }
            }
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        private static bool IsPublicProperty(Type t, string backingField) {
            string prop = backingField.Substring(1, backingField.IndexOf('>') - 1);
            PropertyInfo p = t.GetProperty(prop, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            return p != null && p.CanWrite;
        }

        private static bool IsUserSerializable(Type t) {
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.IsAbstract || t.IsInterface) return false;
            string ns = t.Namespace ?? "";
            return !ns.StartsWith("System") && !ns.StartsWith("Microsoft");
        }

        private static bool IsEngineStruct(Type t) { return t.IsValueType && t.Assembly == typeof(Object).Assembly; }

        // Copies a value of a serialized field; false when Unity would not serialize that type (field left alone).
        private static bool TryCopy(Type type, object value, Dictionary<Object, Object> map, int depth, out object result) {
            result = value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(type)) {
                Object o = value as Object;
                Object mapped;
                if (o != null && map != null && map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            if (IsEngineStruct(type)) return true;
            if (depth >= MaxDepth) return false;
            if (type.IsArray) {
                Type et = type.GetElementType();
                if (type.GetArrayRank() != 1 || !IsElementType(et)) return false;
                Array src = value as Array;
                Array arr = Array.CreateInstance(et, src == null ? 0 : src.Length);
                for (int i = 0; src != null && i < src.Length; i++) {
                    object v;
                    TryCopy(et, src.GetValue(i), map, depth + 1, out v);
                    arr.SetValue(v, i);
                }
                result = arr;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                Type et = type.GetGenericArguments()[0];
                if (!IsElementType(et)) return false;
                IList src = value as IList;
                IList list = (IList)Activator.CreateInstance(type);
                for (int i = 0; src != null && i < src.Count; i++) {
                    object v;
                    TryCopy(et, src[i], map, depth + 1, out v);
                    list.Add(v);
                }
                result = list;
                return true;
            }
            if (IsUserSerializable(type)) {
                object n = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true);
                foreach (FieldInfo f in Serialized(type)) {
                    object v;
                    if (value != null) {
                        if (TryCopy(f.FieldType, f.GetValue(value), map, depth + 1, out v)) f.SetValue(n, v);
                    } else if (f.GetValue(n) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) {
                        if (TryCopy(f.FieldType, null, map, depth + 1, out v)) f.SetValue(n, v);
                    }
                }
                result = n;
                return true;
            }
            return false;
        }

        private static bool IsElementType(Type et) {
            return !et.IsArray && !(et.IsGenericType && et.GetGenericTypeDefinition() == typeof(List<>));
        }
    }
}
