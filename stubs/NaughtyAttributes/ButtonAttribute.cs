// Stand-in for NaughtyAttributes (outside package): shows a method as a button in the editor's
// inspector. No inspector runs here, so it only marks the method.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string text = null, EButtonEnableMode enabledMode = EButtonEnableMode.Always)
        {
        }
    }
}
