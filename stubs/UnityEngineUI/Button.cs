// Stand-in for UnityEngine.UI (Unity UI): Button. No pointer input here: the host calls onClick.Invoke()
// when the button is interactable and its GameObject is active in the hierarchy.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Button : Selectable {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }
}
