// Stand-in for TypeReferences (outside package): limits the classes an inspector offers for a
// ClassTypeReference field to those deriving from a base; no inspector runs here.
using System;

namespace TypeReferences
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ClassExtendsAttribute : Attribute
    {
        public ClassExtendsAttribute(Type baseType)
        {
        }
    }
}
