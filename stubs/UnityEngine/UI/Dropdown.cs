// Stand-in for the Unity engine: the UI dropdown. value is kept within the options and raises
// onValueChanged; Show builds a "Dropdown List" object with one toggle per option (clicking one
// selects it and hides the list), Hide removes it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Value rules follow Unity: input is clamped to the options, and a set with no options is
    /// ignored. Unlike Unity, Show uses no template and no blocker. It hangs bare toggle objects
    /// under the root canvas. Hide destroys the list without Unity's fade-out delay.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }

            public OptionData() { }
            public OptionData(string text) => this.text = text;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        int m_Value;
        GameObject m_List;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public Text captionText { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            if (options.Count == 0 || Mathf.Clamp(input, 0, options.Count - 1) == m_Value)
                return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                onValueChanged.Invoke(m_Value);
        }

        /// <summary>Shows the chosen option's text in the caption.</summary>
        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = m_Value < options.Count ? options[m_Value].text ?? "" : "";
        }

        public void AddOptions(List<string> options)
        {
            this.options.AddRange(options.ConvertAll(s => new OptionData(s)));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void Show()
        {
            if (m_List != null || !IsActive() || !IsInteractable())
                return;
            m_List = new GameObject("Dropdown List", typeof(RectTransform));
            Canvas root = GetComponentInParent<Canvas>();
            m_List.transform.SetParent(root != null ? root.rootCanvas.transform : transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + options[i].text, typeof(RectTransform));
                item.transform.SetParent(m_List.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                int index = i;
                toggle.onValueChanged.AddListener(on =>
                {
                    value = index;
                    Hide();
                });
            }
        }

        public void Hide()
        {
            if (m_List != null)
                Destroy(m_List);
            m_List = null;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
    }
}
