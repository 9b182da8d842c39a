// Stand-in for TextMesh Pro's TMPro.TMP_InputField: keeps the text and the selection; setting a different text
// raises onValueChanged. There is no keyboard: a test or the code sets the text.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private int m_AnchorPosition;
        private int m_FocusPosition;

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                m_AnchorPosition = Math.Min(m_AnchorPosition, v.Length);
                m_FocusPosition = Math.Min(m_FocusPosition, v.Length);
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Where the selection starts, in characters of the text (0..text.Length).</summary>
        public int selectionStringAnchorPosition
        {
            get => m_AnchorPosition;
            set => m_AnchorPosition = Math.Max(0, Math.Min(value, m_Text.Length));
        }

        /// <summary>Where the selection ends (the caret), in characters of the text (0..text.Length).</summary>
        public int selectionStringFocusPosition
        {
            get => m_FocusPosition;
            set => m_FocusPosition = Math.Max(0, Math.Min(value, m_Text.Length));
        }
    }
}
