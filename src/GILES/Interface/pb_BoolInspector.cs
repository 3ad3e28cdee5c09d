/*
 * Builds a Toggle child whose changes are written back through SetValue, and shows incoming values
 * without firing that listener, so displaying a value never writes it back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// A toggle for a true/false value.
    /// </summary>
    public class pb_BoolInspector : pb_TypeInspector
    {
        public Toggle toggle;

        protected override void BuildInputs()
        {
            GameObject go = new GameObject("Toggle");
            go.transform.SetParent(transform, false);
            toggle = go.AddComponent<Toggle>();
            toggle.onValueChanged.AddListener(isOn => SetValue(isOn));
        }

        protected override void ShowValue(object value)
        {
            // Anything that is not a bool, including null, shows as off.
            toggle.SetIsOnWithoutNotify(value is bool isOn && isOn);
        }
    }
}
