using System;

namespace GILES.Serialization
{
    /// <summary>
    /// A saved component: its type and the values to put back on a component of that type.
    /// </summary>
    public interface pb_ISerializable
    {
        Type type { get; }

        void ApplyProperties(object target);
    }
}
