// Stand-in for the Unity engine (UnityEngine.UI): the legacy Dropdown.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>A list of options with one chosen; the caption shows the chosen option's text.</summary>
    public class Dropdown : Selectable
    {
        /// <summary>One option of the list.</summary>
        [Serializable]
        public class OptionData
        {
            public string text;

            public Sprite image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        /// <summary>The value-changed event.</summary>
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;

        public Text captionText;

        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                // Only the caption text follows the chosen option here; Unity's Dropdown also sets
                // a caption image from the option's image, so OptionData.image is never shown by
                // this stub.
                captionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : string.Empty;
            }
        }

        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
