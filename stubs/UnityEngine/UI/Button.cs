// Stand-in for the Unity engine (UnityEngine.UI): Button and its onClick event.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A clickable control; a click (or the host calling onClick.Invoke) runs onClick.</summary>
    public class Button : Selectable
    {
        /// <summary>The click event.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }
}
