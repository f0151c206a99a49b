// Stand-in for UnityEngine.UI (Unity UI): Graphic and MaskableGraphic, the bases of Image and Text.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public abstract class Graphic : UIBehaviour {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic {
    }
}
