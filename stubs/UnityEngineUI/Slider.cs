// Stand-in for UnityEngine.UI (Unity UI): Slider. value stays clamped to [minValue, maxValue].
namespace UnityEngine.UI {
    public class Slider : Selectable {
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value = 0f;

        public float maxValue {
            get { return m_MaxValue; }
            set { m_MaxValue = value; this.value = m_Value; }
        }

        public virtual float value {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }
}
