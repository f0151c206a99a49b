// Stand-in for the physics engine's geometry (used by Physics and Collider): a shape is either a segment a-b swollen by
// a radius (sphere: a == b; capsule) or an oriented box. Sweeps use the convexity of the distance along the path.
using System;

namespace UnityEngine {
    internal struct PhysicsShape {
        private const float Touch = 1e-5f;     // gaps this small count as contact

        public bool isBox;
        public Vector3 a, b;            // segment core (box: a = center)
        public float radius;
        public Vector3 ax, ay, az;      // box axes (unit)
        public Vector3 half;            // box half extents

        public static PhysicsShape Sphere(Vector3 c, float r) { return Capsule(c, c, r); }

        public static PhysicsShape Capsule(Vector3 p, Vector3 q, float r) {
            PhysicsShape s = new PhysicsShape();
            s.a = p; s.b = q; s.radius = r;
            return s;
        }

        public static PhysicsShape Box(Vector3 c, Vector3 x, Vector3 y, Vector3 z, Vector3 half) {
            PhysicsShape s = new PhysicsShape();
            s.isBox = true;
            s.a = s.b = c;
            s.ax = x.normalized; s.ay = y.normalized; s.az = z.normalized;
            s.half = half;
            return s;
        }

        // Radius of a sphere around the shape's centre that holds it.
        public float Reach { get { return isBox ? half.magnitude : (b - a).magnitude * 0.5f + radius; } }
        public Vector3 Center { get { return (a + b) * 0.5f; } }

        public PhysicsShape Moved(Vector3 d) {
            PhysicsShape s = this;
            s.a += d; s.b += d;
            return s;
        }

        // Box ------------------------------------------------------------------------------------------------------------
        private Vector3 ToLocal(Vector3 p) { Vector3 d = p - a; return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az)); }
        private Vector3 ToWorld(Vector3 l) { return a + ax * l.x + ay * l.y + az * l.z; }

        private Vector3 BoxClosest(Vector3 p) {
            Vector3 l = ToLocal(p);
            if (Math.Abs(l.x) <= half.x && Math.Abs(l.y) <= half.y && Math.Abs(l.z) <= half.z) return p;
            l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            return ToWorld(l);
        }

        // Outward normal of the box face nearest to a point on or near the surface.
        private Vector3 BoxFaceNormal(Vector3 p) {
            Vector3 l = ToLocal(p);
            float bx = Rel(l.x, half.x), by = Rel(l.y, half.y), bz = Rel(l.z, half.z);
            if (bx >= by && bx >= bz) return ax * Mathf.Sign(l.x);
            if (by >= bz) return ay * Mathf.Sign(l.y);
            return az * Mathf.Sign(l.z);
        }

        private static float Rel(float v, float h) { return h > 1e-9f ? Math.Abs(v) / h : (Math.Abs(v) > 0f ? float.MaxValue : 0f); }

        // Distances between cores -----------------------------------------------------------------------------------------
        private static Vector3 SegClosest(Vector3 p, Vector3 q, Vector3 x) {
            Vector3 d = q - p;
            float l2 = d.sqrMagnitude;
            if (l2 < 1e-12f) return p;
            float t = Mathf.Clamp01(Vector3.Dot(x - p, d) / l2);
            return p + d * t;
        }

        // Closest points of two segments (p1-q1, p2-q2).
        private static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2) {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a < 1e-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        // Closest points between a segment and a box (ternary search: the distance is convex along the segment).
        private void SegBox(Vector3 p, Vector3 q, out Vector3 onSeg, out Vector3 onBox) {
            float lo = 0f, hi = 1f;
            if ((q - p).sqrMagnitude > 1e-12f) {
                for (int i = 0; i < 40; i++) {
                    float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                    Vector3 x1 = p + (q - p) * m1, x2 = p + (q - p) * m2;
                    if ((BoxClosest(x1) - x1).sqrMagnitude <= (BoxClosest(x2) - x2).sqrMagnitude) hi = m2; else lo = m1;
                }
            }
            onSeg = p + (q - p) * ((lo + hi) * 0.5f);
            onBox = BoxClosest(onSeg);
        }

        // Gap between the shapes (negative or zero when touching), with the closest points on each core.
        private static float Gap(PhysicsShape s, PhysicsShape o, out Vector3 onS, out Vector3 onO) {
            if (!s.isBox && !o.isBox) {
                SegSeg(s.a, s.b, o.a, o.b, out onS, out onO);
                return (onS - onO).magnitude - s.radius - o.radius;
            }
            if (s.isBox && !o.isBox) {
                s.SegBox(o.a, o.b, out onO, out onS);
                return (onS - onO).magnitude - o.radius;
            }
            if (!s.isBox) {
                o.SegBox(s.a, s.b, out onS, out onO);
                return (onS - onO).magnitude - s.radius;
            }
            onS = s.a; onO = o.a;
            return BoxBoxOverlap(s, o) ? 0f : 1f;
        }

        public static bool Overlap(PhysicsShape s, PhysicsShape o) {
            Vector3 p, q;
            return Gap(s, o, out p, out q) <= Touch;
        }

        // Separating axis test for two boxes.
        private static bool BoxBoxOverlap(PhysicsShape s, PhysicsShape o) {
            float t0, t1;
            Vector3 axis;
            return SweptBoxBox(s, Vector3.zero, o, out t0, out t1, out axis) && t0 <= 0f && t1 >= 0f;
        }

        private static float Project(PhysicsShape s, Vector3 l) {
            return s.half.x * Math.Abs(Vector3.Dot(s.ax, l)) + s.half.y * Math.Abs(Vector3.Dot(s.ay, l)) + s.half.z * Math.Abs(Vector3.Dot(s.az, l));
        }

        // Times [t0, t1] during which box s moving by v per unit time overlaps box o (all separating axes);
        // enterAxis: the normal of o's face met last.
        private static bool SweptBoxBox(PhysicsShape s, Vector3 v, PhysicsShape o, out float t0, out float t1, out Vector3 enterAxis) {
            t0 = float.NegativeInfinity; t1 = float.PositiveInfinity;
            enterAxis = -v;
            Vector3[] sa = { s.ax, s.ay, s.az }, oa = { o.ax, o.ay, o.az };
            Vector3[] axes = new Vector3[15];
            int n = 0;
            for (int i = 0; i < 3; i++) { axes[n++] = sa[i]; axes[n++] = oa[i]; }
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) axes[n++] = Vector3.Cross(sa[i], oa[j]);
            Vector3 d = o.a - s.a;
            foreach (Vector3 raw in axes) {
                if (raw.sqrMagnitude < 1e-8f) continue;
                Vector3 l = raw.normalized;
                float dist = Vector3.Dot(d, l), speed = Vector3.Dot(v, l), r = Project(s, l) + Project(o, l);
                // overlap while |dist - speed * t| <= r
                if (Math.Abs(speed) < 1e-9f) {
                    if (Math.Abs(dist) > r) return false;
                    continue;
                }
                float ta = (dist - r) / speed, tb = (dist + r) / speed;
                if (ta > tb) { float tmp = ta; ta = tb; tb = tmp; }
                if (ta > t0) { t0 = ta; enterAxis = dist > 0f ? -l : l; }   // o's face turned towards s
                if (tb < t1) t1 = tb;
                if (t0 > t1) return false;
            }
            return true;
        }

        // Depenetration --------------------------------------------------------------------------------------------------
        // The shortest level (x, z) shift that takes the upright shape s (sphere or capsule, round its core's centre) out of
        // o (an upright box, sphere or capsule), given both bounds; zero when they are apart or when they overlap less in
        // height than that (o is the ground under s: s is not lifted).
        public static Vector3 PushOut(PhysicsShape s, Bounds sb, PhysicsShape o, Bounds ob) {
            float high = Math.Min(sb.max.y - ob.min.y, ob.max.y - sb.min.y);
            Vector3 dir, c = s.Center;
            float depth;
            if (o.isBox) {
                Vector3 l = o.ToLocal(c);
                float dx = l.x - Mathf.Clamp(l.x, -o.half.x, o.half.x), dz = l.z - Mathf.Clamp(l.z, -o.half.z, o.half.z);
                float d = Mathf.Sqrt(dx * dx + dz * dz);
                if (d > 1e-6f) { depth = s.radius - d; dir = (o.ax * dx + o.az * dz) / d; }
                else if (o.half.x - Math.Abs(l.x) < o.half.z - Math.Abs(l.z)) { depth = s.radius + o.half.x - Math.Abs(l.x); dir = o.ax * Mathf.Sign(l.x); }
                else { depth = s.radius + o.half.z - Math.Abs(l.z); dir = o.az * Mathf.Sign(l.z); }
            } else {
                dir = c - o.Center;
                dir.y = 0f;
                depth = s.radius + o.radius - dir.magnitude;
                if (dir.sqrMagnitude < 1e-12f) dir = Vector3.right;
            }
            dir.y = 0f;
            if (depth <= 0f || high <= 0f || high < depth) return Vector3.zero;
            return dir.normalized * depth;
        }

        // Sweeps shape s along dir (unit) up to maxDist against o; contact can only happen within [from, to].
        // 0 = miss, -1 = touching at the start, 1 = hit at distance t with the contact point and the surface normal of o.
        public static int Sweep(PhysicsShape s, Vector3 dir, float from, float to, float maxDist, PhysicsShape o,
                out float t, out Vector3 point, out Vector3 normal) {
            t = 0f; point = Vector3.zero; normal = Vector3.zero;
            if (s.isBox && o.isBox) {
                float t0, t1;
                Vector3 axis;
                if (!SweptBoxBox(s, dir, o, out t0, out t1, out axis)) return 0;
                if (t0 <= 0f && t1 >= 0f) return -1;
                if (t0 < 0f || t0 > maxDist) return 0;
                t = t0;
                PhysicsShape at = s.Moved(dir * t);
                point = o.BoxClosest(at.a);
                normal = axis;
                return 1;
            }
            Vector3 p, q;
            if (Gap(s, o, out p, out q) <= Touch) return -1;
            // the gap is convex in the travelled distance: find its minimum, then the first root before it
            float lo = from, hi = Math.Min(to, maxDist);
            for (int i = 0; i < 40; i++) {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (Gap(s.Moved(dir * m1), o, out p, out q) <= Gap(s.Moved(dir * m2), o, out p, out q)) hi = m2; else lo = m1;
            }
            float tMin = (lo + hi) * 0.5f;
            if (Gap(s.Moved(dir * tMin), o, out p, out q) > Touch) return 0;
            lo = from; hi = tMin;
            for (int i = 0; i < 40; i++) {
                float m = (lo + hi) * 0.5f;
                if (Gap(s.Moved(dir * m), o, out p, out q) > Touch) lo = m; else hi = m;
            }
            t = hi;
            PhysicsShape moved = s.Moved(dir * t);
            Gap(moved, o, out p, out q);
            // p: closest point on the moving core, q: on the target's core
            if (o.isBox) {
                point = q;
                Vector3 d = p - q;
                normal = d.sqrMagnitude > 1e-10f ? d.normalized : o.BoxFaceNormal(q);
            } else {
                Vector3 d = p - q;
                normal = d.sqrMagnitude > 1e-12f ? d.normalized : -dir;
                point = q + normal * o.radius;
            }
            return 1;
        }
    }
}
