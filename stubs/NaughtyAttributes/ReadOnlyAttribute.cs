// Stand-in for NaughtyAttributes (outside package): shows a field greyed out in the editor's
// inspector; only a mark here.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
