using System;
using System.Reflection;
using UnityEngine;

namespace GILES.Interface
{
    /// <summary>
    /// Makes the inspector row for a value's type.
    /// </summary>
    public static class pb_InspectorResolver
    {
        /// <summary>
        /// A toggle row for bool, an x/y/z row for Vector3, an input field row for anything else.
        /// </summary>
        public static pb_TypeInspector GetInspector(Type type)
        {
            GameObject go = new GameObject(type.Name + " Inspector");

            if (type == typeof(bool))
                return go.AddComponent<pb_BoolInspector>();

            if (type == typeof(Vector3))
                return go.AddComponent<pb_Vector3Inspector>();

            return go.AddComponent<pb_StringInspector>();
        }

        /// <summary>
        /// A row under the parent bound to the target's property, or else its field.
        /// </summary>
        public static pb_TypeInspector AddTypeInspector(object target, Transform parent, PropertyInfo property, FieldInfo field)
        {
            pb_TypeInspector inspector = GetInspector(property != null ? property.PropertyType : field.FieldType);

            inspector.Initialize(property != null ? property.Name : field.Name,
                index => property != null ? property.GetValue(target, null) : field.GetValue(target),
                (index, value) =>
                {
                    if (property != null)
                        property.SetValue(target, value, null);
                    else
                        field.SetValue(target, value);
                });

            inspector.transform.SetParent(parent, false);
            return inspector;
        }
    }
}
