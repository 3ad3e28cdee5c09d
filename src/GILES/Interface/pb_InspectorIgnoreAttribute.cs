using System;

namespace GILES.Interface
{
    /// <summary>
    /// Keeps a field or property out of the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class pb_InspectorIgnoreAttribute : Attribute
    {
    }
}
