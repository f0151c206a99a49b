// Stand-in for UnityEngine (Unity engine core): Renderer, SpriteRenderer, MeshRenderer, LineRenderer, TrailRenderer
// (plain values; nothing is drawn).
using System;

namespace UnityEngine {
    /// <summary>
    /// A plain int here, where Unity restricts a renderer's sorting order to the range -32768 to
    /// 32767.
    /// </summary>
    public class Renderer : Component {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [NonSerialized] private Material instance;
        public int sortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Like Unity: the first use makes this renderer's own copy of the shared material.
        public Material material {
            get {
                if (instance == null) instance = m_Material != null ? new Material(m_Material) : new Material();
                return instance;
            }
            set { m_Material = value; instance = value; }
        }
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer {
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class TrailRenderer : Renderer {
        public float time = 5f;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
    }
}
