// Stand-in for UnityEngine (Unity engine core): Physics queries, RaycastHit, trigger messages and
// depenetration of moving bodies (no forces).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public struct RaycastHit {
        internal Collider m_Collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;

        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// Unity's RaycastHit.transform gives the transform of the hit collider's Rigidbody when
        /// there is one; this stub always gives the collider's own transform.
        /// </summary>
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static class Physics {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        internal static readonly List<Collider> colliders = new List<Collider>();
        private static HashSet<long> touching = new HashSet<long>();
        private static readonly Dictionary<int, Collider> byId = new Dictionary<int, Collider>();

        private static bool Usable(Collider c) {
            return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset;
        }

        private static List<Collider> Candidates(int layerMask) {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in colliders) {
                if (Usable(c) && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            }
            return list;
        }

        // Raycast ------------------------------------------------------------------------------------------------------
        public static bool Raycast(Vector3 origin, Vector3 direction) {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, Mathf.Infinity, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // Nearest hit; colliders that contain the origin are ignored (Unity's rule).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in Cast(PhysicsShape.Sphere(origin, 0f), direction, maxDistance, layerMask, false)) {
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            }
            return found;
        }

        // Casts and overlaps ---------------------------------------------------------------------------------------------
        // Colliders touching the start report distance 0, point zero and normal -direction (Unity's rule).
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) {
            return Cast(PhysicsShape.Sphere(origin, radius), direction, maxDistance, layerMask, true).ToArray();
        }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) {
            return SphereCastAll(origin, radius, direction, maxDistance, DefaultRaycastLayers);
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation,
                float maxDistance, int layerMask) {
            PhysicsShape box = PhysicsShape.Box(center, orientation * Vector3.right, orientation * Vector3.up,
                orientation * Vector3.forward, new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z)));
            return Cast(box, direction, maxDistance, layerMask, true).ToArray();
        }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance) {
            return BoxCastAll(center, halfExtents, direction, orientation, maxDistance, DefaultRaycastLayers);
        }
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation) {
            return BoxCastAll(center, halfExtents, direction, orientation, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
            PhysicsShape s = PhysicsShape.Sphere(position, radius);
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask)) {
                if (PhysicsShape.Overlap(s, c.Shape())) result.Add(c);
            }
            return result.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius) { return CheckSphere(position, radius, DefaultRaycastLayers); }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) {
            PhysicsShape s = PhysicsShape.Sphere(position, radius);
            foreach (Collider c in Candidates(layerMask)) {
                if (PhysicsShape.Overlap(s, c.Shape())) return true;
            }
            return false;
        }

        private static List<RaycastHit> Cast(PhysicsShape cast, Vector3 direction, float maxDistance, int layerMask, bool reportStart) {
            List<RaycastHit> hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-9f) return hits;
            Vector3 dir = direction / len;
            // Casts here never reach past 1e6 units, even when maxDistance is larger or infinite;
            // Unity sets no such limit.
            if (float.IsInfinity(maxDistance) || maxDistance > 1e6f) maxDistance = 1e6f;
            foreach (Collider c in Candidates(layerMask)) {
                PhysicsShape target = c.Shape();
                float from, to;
                if (!RayHitsBox(cast.Center, dir, maxDistance, Collider.BoundsOf(target), cast.Reach, out from, out to)) continue;
                float t;
                Vector3 point, normal;
                int r = PhysicsShape.Sweep(cast, dir, from, to, maxDistance, target, out t, out point, out normal);
                if (r == 0) continue;
                RaycastHit h = new RaycastHit();
                h.m_Collider = c;
                if (r < 0) {
                    if (!reportStart) continue;
                    h.point = Vector3.zero;
                    h.normal = -dir;
                    h.distance = 0f;
                } else {
                    h.point = point;
                    h.normal = normal;
                    h.distance = t;
                }
                hits.Add(h);
            }
            return hits;
        }

        // Broad phase: the stretch [t0, t1] of the ray inside the box grown by the cast's reach.
        private static bool RayHitsBox(Vector3 o, Vector3 d, float maxDist, Bounds b, float grow, out float t0, out float t1) {
            Vector3 min = b.min - Vector3.one * (grow + 1e-3f), max = b.max + Vector3.one * (grow + 1e-3f);
            t0 = 0f; t1 = maxDist;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-9f) {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float ta = (min[i] - o[i]) / d[i], tb = (max[i] - o[i]) / d[i];
                if (ta > tb) { float tmp = ta; ta = tb; tb = tmp; }
                t0 = Math.Max(t0, ta);
                t1 = Math.Min(t1, tb);
                if (t0 > t1) return false;
            }
            return true;
        }

        // Pushes and triggers (after each fixed step) -----------------------------------------------------------------------
        internal static void Step() {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in colliders) {
                if (Usable(c)) live.Add(c);
            }
            Depenetrate(live);
            int n = live.Count;
            PhysicsShape[] shapes = new PhysicsShape[n];
            Bounds[] boxes = new Bounds[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++) {
                shapes[i] = live[i].Shape();
                boxes[i] = Collider.BoundsOf(shapes[i]);
                bodies[i] = live[i].attachedRigidbody;
                byId[live[i].GetInstanceID()] = live[i];
            }
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> enter = new List<KeyValuePair<Collider, Collider>>();
            List<KeyValuePair<Collider, Collider>> stay = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < n; i++) {
                for (int j = i + 1; j < n; j++) {
                    // Unity sends trigger messages only when at least one of the two colliders has
                    // a Rigidbody; this stub pairs a trigger with any overlapping collider, with
                    // or without one.
                    if (!live[i].isTrigger && !live[j].isTrigger) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (!boxes[i].Intersects(boxes[j]) || !PhysicsShape.Overlap(shapes[i], shapes[j])) continue;
                    long key = Key(live[i], live[j]);
                    now.Add(key);
                    var pair = new KeyValuePair<Collider, Collider>(live[i], live[j]);
                    if (touching.Contains(key)) stay.Add(pair); else enter.Add(pair);
                }
            }
            List<KeyValuePair<Collider, Collider>> exit = new List<KeyValuePair<Collider, Collider>>();
            foreach (long key in touching) {
                if (now.Contains(key)) continue;
                Collider a, b;
                // A side that was deactivated, disabled or destroyed gets no exit (Unity's rule).
                if (byId.TryGetValue((int)(key >> 32), out a) && byId.TryGetValue((int)(key & 0xffffffff), out b) && Usable(a) && Usable(b)) {
                    exit.Add(new KeyValuePair<Collider, Collider>(a, b));
                }
            }
            touching = now;
            byId.Clear();
            foreach (var p in exit) Send(p, 2);
            foreach (var p in enter) Send(p, 0);
            foreach (var p in stay) Send(p, 1);
        }

        // Each solid collider of a moving (non-kinematic) body is pushed level out of the solid colliders it overlaps: all
        // the way out of a static one (no body or a kinematic one), half the way each out of another moving body's.
        private static void Depenetrate(List<Collider> live) {
            int n = live.Count;
            PhysicsShape[] shapes = new PhysicsShape[n];
            Bounds[] boxes = new Bounds[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++) {
                if (live[i].isTrigger) continue;
                shapes[i] = live[i].Shape();
                boxes[i] = Collider.BoundsOf(shapes[i]);
                bodies[i] = live[i].attachedRigidbody;
                if (bodies[i] != null && bodies[i].isKinematic) bodies[i] = null;
            }
            for (int i = 0; i < n; i++) {
                if (bodies[i] == null || live[i].isTrigger) continue;
                for (int j = 0; j < n; j++) {
                    if (live[j].isTrigger || ReferenceEquals(bodies[i], bodies[j]) || (bodies[j] != null && j < i)) continue;
                    if (!boxes[i].Intersects(boxes[j])) continue;
                    Vector3 push = PhysicsShape.PushOut(shapes[i], boxes[i], shapes[j], boxes[j]);
                    if (push == Vector3.zero) continue;
                    if (bodies[j] != null) {
                        push *= 0.5f;
                        Move(bodies[j], -push, shapes, boxes, j);
                    }
                    Move(bodies[i], push, shapes, boxes, i);
                }
            }
        }

        private static void Move(Rigidbody body, Vector3 push, PhysicsShape[] shapes, Bounds[] boxes, int i) {
            body.transform.position += push;
            shapes[i] = shapes[i].Moved(push);
            boxes[i].center += push;
        }

        // A collider that leaves the world (deactivated, disabled) loses its contacts without an exit message.
        internal static void Forget(Collider c) {
            if (touching.Count == 0) return;
            long id = (uint)c.GetInstanceID();
            touching.RemoveWhere(k => (k >> 32) == id || (k & 0xffffffffL) == id);
        }

        private static long Key(Collider a, Collider b) {
            long x = (uint)a.GetInstanceID(), y = (uint)b.GetInstanceID();
            return x < y ? (x << 32) | y : (y << 32) | x;
        }

        private static void Send(KeyValuePair<Collider, Collider> p, int kind) {
            SendTo(p.Key, p.Value, kind);
            SendTo(p.Value, p.Key, kind);
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        private static void SendTo(Collider self, Collider other, int kind) {
            if (!Usable(self) || !Usable(other)) return;
            SendToObject(self.gameObject, other, kind);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) SendToObject(rb.gameObject, other, kind);
        }

        private static void SendToObject(GameObject go, Collider other, int kind) {
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || !mb.awoken || !go.activeInHierarchy) continue;
                Engine.Messages m = mb.messages;
                Engine.Call(mb, kind == 0 ? m.OnTriggerEnter : kind == 1 ? m.OnTriggerStay : m.OnTriggerExit, other);
            }
        }
    }
}
