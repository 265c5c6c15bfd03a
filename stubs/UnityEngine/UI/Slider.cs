// Stand-in for the Unity engine (UnityEngine.UI): Slider, a value between a minimum and a maximum.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A value kept within minValue..maxValue (rounded when wholeNumbers).</summary>
    public class Slider : Selectable
    {
        /// <summary>The value-changed event.</summary>
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                m_WholeNumbers = value;
                Set(m_Value, true);
            }
        }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool sendCallback)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                clamped = Mathf.Round(clamped);
            }
            if (clamped == m_Value)
            {
                return;
            }
            // Only the number is kept; Unity's Slider also moves its fill and handle rects to
            // match the new value.
            m_Value = clamped;
            if (sendCallback)
            {
                onValueChanged.Invoke(clamped);
            }
        }
    }
}
