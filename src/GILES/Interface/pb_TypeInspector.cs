using System;
using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// Base of the inspector's rows: a label and the input widgets for one value, read through a
    /// getter and written back through a setter (the int is the value's index, always 0 here).
    /// </summary>
    public abstract class pb_TypeInspector : MonoBehaviour
    {
        public string memberName;

        /// <summary>
        /// Called before an entered value is written, while the old value is still in place.
        /// </summary>
        public Callback onValueBeginChange;

        /// <summary>
        /// Called after an entered value was written.
        /// </summary>
        public Callback onTypeInspectorSetValue;

        private Func<int, object> getter;
        private Action<int, object> setter;
        private bool built;

        public void Initialize(string name, Func<int, object> getter, Action<int, object> setter)
        {
            memberName = name;
            this.getter = getter;
            this.setter = setter;
            InitializeGUI();
        }

        /// <summary>
        /// Builds the label and the widgets the first time, then shows the current value.
        /// </summary>
        public void InitializeGUI()
        {
            if (!built)
            {
                built = true;
                gameObject.AddComponent<HorizontalLayoutGroup>();
                pb_GUIUtility.CreateLabel(memberName).transform.SetParent(transform, false);
                BuildInputs();
            }

            UpdateGUI();
        }

        /// <summary>
        /// Shows the value the getter gives now.
        /// </summary>
        public void UpdateGUI()
        {
            if (getter != null)
                ShowValue(getter(0));
        }

        protected abstract void BuildInputs();

        protected abstract void ShowValue(object value);

        protected object GetValue()
        {
            return getter != null ? getter(0) : null;
        }

        /// <summary>
        /// Writes a value the user entered.
        /// </summary>
        protected void SetValue(object value)
        {
            if (onValueBeginChange != null)
                onValueBeginChange();

            if (setter != null)
                setter(0, value);

            if (onTypeInspectorSetValue != null)
                onTypeInspectorSetValue();
        }

        /// <summary>
        /// An input field with its text and placeholder, under the parent.
        /// </summary>
        protected static InputField CreateInputField(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.AddComponent<Image>();
            go.AddComponent<LayoutElement>();
            InputField input = go.AddComponent<InputField>();

            GameObject placeholder = new GameObject("Placeholder");
            placeholder.transform.SetParent(go.transform, false);
            input.placeholder = placeholder.AddComponent<Text>();

            GameObject text = new GameObject("Text");
            text.transform.SetParent(go.transform, false);
            input.textComponent = text.AddComponent<Text>();

            return input;
        }
    }
}
