// Stand-in for UnityEngine.UI (Unity UI): ScrollRect (scroll position only; no layout).
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ScrollRect : UIBehaviour {
        [System.NonSerialized] private float m_VerticalNormalizedPosition = 1f;

        public float verticalNormalizedPosition {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); }
        }
    }
}
