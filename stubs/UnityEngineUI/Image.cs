// Stand-in for UnityEngine.UI (Unity UI): Image.
namespace UnityEngine.UI {
    public class Image : MaskableGraphic {
        [SerializeField] private Sprite m_Sprite;
        [System.NonSerialized] private Sprite m_OverrideSprite;

        public Sprite sprite {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        // Reads back the sprite shown: the override if set, else sprite.
        public Sprite overrideSprite {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; }
        }
    }
}
