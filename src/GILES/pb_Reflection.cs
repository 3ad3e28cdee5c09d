using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GILES.Serialization;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Reads and writes members by name, for the inspector and for saved values.
    /// </summary>
    public static class pb_Reflection
    {
        /// <summary>
        /// Properties that can be both read and written, without indexers or obsolete ones.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetSerializableProperties(Type type, BindingFlags flags)
        {
            return type.GetProperties(flags).Where(p =>
                p.CanRead && p.CanWrite &&
                p.GetSetMethod() != null &&
                p.GetIndexParameters().Length == 0 &&
                p.GetCustomAttribute<ObsoleteAttribute>() == null);
        }

        /// <summary>
        /// Value of the field or property of that name; false when there is none.
        /// </summary>
        public static bool TryGetValue(object target, string member, out object value)
        {
            value = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            FieldInfo field = target.GetType().GetField(member, flags);
            if (field != null)
            {
                value = field.GetValue(target);
                return true;
            }

            PropertyInfo property = target.GetType().GetProperty(member, flags);
            if (property == null || !property.CanRead || property.GetIndexParameters().Length > 0)
                return false;

            value = property.GetValue(target, null);
            return true;
        }

        /// <summary>
        /// Sets the field or property of that name, converting the value to its type: a value
        /// read back from JSON comes as a JSON token, a long or a double. Unknown names are
        /// skipped.
        /// </summary>
        public static void SetValue(object target, string member, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            FieldInfo field = target.GetType().GetField(member, flags);
            if (field != null)
            {
                field.SetValue(target, ConvertTo(value, field.FieldType));
                return;
            }

            PropertyInfo property = target.GetType().GetProperty(member, flags);
            if (property != null && property.CanWrite)
                property.SetValue(target, ConvertTo(value, property.PropertyType), null);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;

            if (value is JToken token)
                return token.ToObject(type, pb_Serialization.Serializer);

            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));

            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
