// Stand-in for the Unity engine (UnityEngine.UI): Toggle, an on/off control.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>An on/off control that tells onValueChanged when isOn changes.</summary>
    public class Toggle : Selectable
    {
        /// <summary>The value-changed event.</summary>
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            m_IsOn = value;
        }
    }
}
