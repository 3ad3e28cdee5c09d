// Stand-in for the Unity engine: the UI input field. Setting text raises onValueChanged and updates
// the label; ending the edit (deselect, DeactivateInputField) raises onEndEdit. No keyboard typing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity, ActivateInputField focuses at once rather than on the next update, and there
    /// is no caret or typing. The text is stored as given, without Unity's character limit or
    /// content-type validation.
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public bool isFocused { get; private set; }

        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value)
                return;
            m_Text = value;
            if (sendCallback)
                onValueChanged.Invoke(value);
            UpdateLabel();
        }

        /// <summary>Shows the text in the label, and the placeholder only while the text is empty.</summary>
        void UpdateLabel()
        {
            if (textComponent != null)
                textComponent.text = m_Text;
            if (placeholder != null)
                placeholder.enabled = m_Text.Length == 0;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        /// <summary>Focuses the field.</summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable())
                return;
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!isFocused)
                return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
                ActivateInputField();
        }
    }
}
