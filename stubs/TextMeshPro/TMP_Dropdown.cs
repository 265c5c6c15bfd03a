// Stand-in for TextMeshPro (TMPro): TMP_Dropdown, a list of options with one chosen.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A list of options with one chosen; the caption shows the chosen option's text.</summary>
    public class TMP_Dropdown : Selectable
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

        public TMP_Text captionText;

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

        /// <summary>
        /// Only the caption text is updated in this stub; TextMeshPro's RefreshShownValue also sets
        /// the caption image from the chosen option's image.
        /// </summary>
        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : string.Empty;
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options)
            {
                m_Options.Add(new OptionData(option));
            }
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        private void Set(int input, bool sendCallback)
        {
            int clamped = m_Options.Count == 0 ? 0 : Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (clamped == m_Value)
            {
                return;
            }
            m_Value = clamped;
            RefreshShownValue();
            if (sendCallback)
            {
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
