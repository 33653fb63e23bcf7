// Stand-in for UnityEngine.UI.InputField (Unity UI): a text box that takes typed characters (Input.inputString) while it has the focus.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        // Read-only, so a copy made by Instantiate gets its own events without the original's runtime listeners.
        private readonly SubmitEvent m_OnEndEdit = new SubmitEvent();
        private readonly OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool m_AllowInput;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public bool isFocused { get { return m_AllowInput; } }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); text = m_Text; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            // Focus is taken at once here; Unity's InputField only marks it to be taken on the
            // next update, so isFocused stays false until then.
            if (IsActive() && IsInteractable()) m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { ActivateInputField(); }

        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }

        // Backspace removes the last character; Return or Enter ends the edit.
        private void LateUpdate()
        {
            if (!m_AllowInput) return;
            // Unity's InputField reads key events in OnUpdateSelected and applies its content type
            // and validation; here raw inputString characters are taken.
            string typed = Input.inputString;
            if (string.IsNullOrEmpty(typed)) return;
            string t = m_Text;
            foreach (char c in typed)
            {
                if (c == '\b') { if (t.Length > 0) t = t.Substring(0, t.Length - 1); }
                else if (c == '\n' || c == '\r') { text = t; DeactivateInputField(); return; }
                else if (!char.IsControl(c) && (m_CharacterLimit == 0 || t.Length < m_CharacterLimit)) t += c;
            }
            text = t;
        }
    }
}
