/*
 * Shows a Vector3 as three text fields in the invariant culture, and writes a new vector back once
 * any field finishes editing and all three fields parse.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// Three input fields, x, y and z, for a Vector3.
    /// </summary>
    public class pb_Vector3Inspector : pb_TypeInspector
    {
        public InputField x, y, z;

        protected override void BuildInputs()
        {
            x = CreateInputField(transform, "x");
            y = CreateInputField(transform, "y");
            z = CreateInputField(transform, "z");

            foreach (InputField field in new[] { x, y, z })
                field.onEndEdit.AddListener(OnEndEdit);
        }

        protected override void ShowValue(object value)
        {
            // A value that is not a Vector3, such as null, shows as 0, 0, 0.
            Vector3 v = value is Vector3 vector ? vector : Vector3.zero;
            x.SetTextWithoutNotify(v.x.ToString(CultureInfo.InvariantCulture));
            y.SetTextWithoutNotify(v.y.ToString(CultureInfo.InvariantCulture));
            z.SetTextWithoutNotify(v.z.ToString(CultureInfo.InvariantCulture));
        }

        private void OnEndEdit(string text)
        {
            const NumberStyles style = NumberStyles.Float;
            CultureInfo culture = CultureInfo.InvariantCulture;

            // All three texts are parsed again whichever field ended; if y holds "abc", its parse
            // fails, nothing is written and UpdateGUI puts the stored vector back into all fields.
            if (float.TryParse(x.text, style, culture, out float vx) && float.TryParse(y.text, style, culture, out float vy) && float.TryParse(z.text, style, culture, out float vz))
                SetValue(new Vector3(vx, vy, vz));
            else
                UpdateGUI();
        }
    }
}
