// Stand-in for UnityEngine (Unity engine core): Camera (projection numbers only; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine {
    public class Camera : Behaviour {
        internal static readonly List<Camera> all = new List<Camera>();

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        // The first active, enabled camera tagged "MainCamera" (or named "Main Camera"), else the first active one.
        public static Camera main {
            get {
                Camera first = null;
                foreach (Camera c in all) {
                    if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy || c.gameObject.IsAsset) continue;
                    if (c.gameObject.tag == "MainCamera" || c.gameObject.name == "Main Camera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        private Vector2 HalfSize(float depth) {
            float h = orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        // Screen pixels (z = distance in front of the camera) to world.
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector2 h = HalfSize(p.z);
            float x = (p.x / Mathf.Max(1, Screen.width) * 2f - 1f) * h.x;
            float y = (p.y / Mathf.Max(1, Screen.height) * 2f - 1f) * h.y;
            return transform.position + transform.rotation * new Vector3(x, y, p.z);
        }
    }
}
