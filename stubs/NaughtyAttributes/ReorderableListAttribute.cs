// Stand-in for NaughtyAttributes (outside package): edits a list by dragging its rows in the
// editor's inspector; only a mark here.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReorderableListAttribute : Attribute
    {
    }
}
