// Stand-in for TextMeshPro (TMPro): TMP_InputField, an editable text field.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// An editable text; focused once selected (which raises onSelect) until disabled or another object is selected (which
    /// raises onDeselect). Setting the text to a new value raises onValueChanged, as typing does. The host or a test
    /// submits with onSubmit.Invoke(text).
    /// </summary>
    public class TMP_InputField : Selectable
    {
        /// <summary>The submit event, carrying the text.</summary>
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        /// <summary>The value-changed event, carrying the text.</summary>
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        /// <summary>The select event, carrying the text.</summary>
        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;

        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == (value ?? string.Empty))
                {
                    return;
                }
                m_Text = value ?? string.Empty;
                onValueChanged.Invoke(m_Text);
            }
        }

        private bool focused;

        public bool isFocused => focused && isActiveAndEnabled
            && (EventSystem.current == null || EventSystem.current.currentSelectedGameObject == gameObject);

        public override void Select()
        {
            base.Select();
            focused = true;
            onSelect.Invoke(m_Text);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (focused)
            {
                focused = false;
                onDeselect.Invoke(m_Text);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            OnDeselect(null);
        }
    }
}
