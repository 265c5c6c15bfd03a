// Stand-in for the Unity engine (UnityEngine.UI): Scrollbar, a 0..1 value with a handle size.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A scroll position kept within 0..1.</summary>
    public class Scrollbar : Selectable
    {
        /// <summary>The value-changed event.</summary>
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;

        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (clamped != m_Value)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }

        public float size
        {
            get => m_Size;
            set => m_Size = Mathf.Clamp01(value);
        }
    }
}
