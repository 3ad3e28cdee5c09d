using System;
using System.Globalization;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// An input field for a text, or for a number or any value written as text: the entered
    /// text is converted to the type of the current value.
    /// </summary>
    public class pb_StringInspector : pb_TypeInspector
    {
        public InputField input;

        protected override void BuildInputs()
        {
            input = CreateInputField(transform, "Input");
            input.onEndEdit.AddListener(OnEndEdit);
        }

        protected override void ShowValue(object value)
        {
            input.SetTextWithoutNotify(value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private void OnEndEdit(string text)
        {
            object current = GetValue();
            object value;

            try
            {
                value = current == null || current is string ? text : Convert.ChangeType(text, current.GetType(), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Not a value of that type: the field shows the unchanged value again.
                UpdateGUI();
                return;
            }

            SetValue(value);
        }
    }
}
