// Stand-in for NaughtyAttributes (outside package): edits a Vector2 range with a two-handle slider
// in the editor's inspector; only a mark here.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue)
        {
        }
    }
}
