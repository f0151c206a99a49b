// Stand-in for UnityEngine.UI (Unity UI): InputField. The host types into it by setting text.
namespace UnityEngine.UI {
    public class InputField : Selectable {
        [SerializeField] private string m_Text = "";

        public string text {
            get { return m_Text; }
            // Unlike Unity's InputField, setting text here raises no onValueChanged.
            set { m_Text = value ?? ""; }
        }
    }
}
