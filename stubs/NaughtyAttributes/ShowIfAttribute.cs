// Stand-in for NaughtyAttributes (outside package): shows a field in the editor's inspector only
// while the named condition holds; only a mark here.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition)
        {
        }
    }
}
