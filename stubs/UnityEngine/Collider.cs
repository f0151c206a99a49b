// Stand-in for UnityEngine (Unity engine core): Collider, BoxCollider, SphereCollider, CapsuleCollider, Rigidbody.
namespace UnityEngine {
    /// <summary>
    /// Builds a box, sphere or capsule PhysicsShape from each collider's fields and its transform's
    /// position, rotation and lossy scale, then derives world bounds from that shape. The bounds
    /// are computed even for a disabled collider or an inactive object, whereas Unity returns an
    /// empty box in those cases.
    /// </summary>
    public class Collider : Component {
        [SerializeField] private bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled {
            get { return m_Enabled; }
            set {
                if (!value) Physics.Forget(this);
                m_Enabled = value;
            }
        }

        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World axis-aligned box around the collider.
        public Bounds bounds { get { return BoundsOf(Shape()); } }

        internal static Bounds BoundsOf(PhysicsShape s) {
            if (s.isBox) {
                Vector3 e = new Vector3(Abs(s.ax.x) * s.half.x + Abs(s.ay.x) * s.half.y + Abs(s.az.x) * s.half.z,
                                        Abs(s.ax.y) * s.half.x + Abs(s.ay.y) * s.half.y + Abs(s.az.y) * s.half.z,
                                        Abs(s.ax.z) * s.half.x + Abs(s.ay.z) * s.half.y + Abs(s.az.z) * s.half.z);
                return new Bounds(s.a, e * 2f);
            }
            Bounds b = new Bounds(s.a, Vector3.zero);
            b.Encapsulate(s.b);
            b.Expand(s.radius * 2f);
            return b;
        }

        internal virtual PhysicsShape Shape() { return PhysicsShape.Sphere(transform.position, 0f); }

        internal static float Abs(float v) { return v < 0f ? -v : v; }

        internal static float MaxAbs(float a, float b) { return Mathf.Max(Abs(a), Abs(b)); }
    }

    public class BoxCollider : Collider {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override PhysicsShape Shape() {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            Vector3 half = new Vector3(Abs(size.x * s.x), Abs(size.y * s.y), Abs(size.z * s.z)) * 0.5f;
            return PhysicsShape.Box(t.TransformPoint(center), r * Vector3.right, r * Vector3.up, r * Vector3.forward, half);
        }
    }

    public class SphereCollider : Collider {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override PhysicsShape Shape() {
            Vector3 s = transform.lossyScale;
            float k = Mathf.Max(MaxAbs(s.x, s.y), Abs(s.z));
            return PhysicsShape.Sphere(transform.TransformPoint(center), Abs(radius) * k);
        }
    }

    public class CapsuleCollider : Collider {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;   // 0 = x, 1 = y, 2 = z

        internal override PhysicsShape Shape() {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float axisScale = Abs(s[direction]);
            float r = Abs(radius) * (direction == 0 ? MaxAbs(s.y, s.z) : direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z));
            float halfLine = Mathf.Max(0f, Abs(height) * axisScale * 0.5f - r);
            Vector3 c = t.TransformPoint(center);
            Vector3 d = t.rotation * axis * halfLine;
            return PhysicsShape.Capsule(c - d, c + d, r);
        }
    }

    // No forces: Physics.Step only pushes a moving (non-kinematic) body's solid colliders out of the others.
    public class Rigidbody : Component {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;

        public void AddForce(Vector3 force) { }
    }
}
