/*
 * Saves a component as its type and a table of member values, and later puts those values back on
 * a component. The first constructor fills the table from the names MemberNames gives.
 * GetObjectData and the second constructor are the ISerializable pair that Json.NET calls to write
 * and read it. ApplyProperties writes each entry back through pb_Reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

namespace GILES.Serialization
{
    /// <summary>
    /// Saves a component as its type and a name-to-value table of its members: by default its
    /// public and [SerializeField] fields declared outside the engine; the engine components'
    /// savers name theirs. Read back as pb_SerializableObject&lt;Component&gt;, whatever the saver.
    /// </summary>
    [Serializable]
    public class pb_SerializableObject<T> : pb_ISerializable, ISerializable
    {
        public Type type { get; private set; }

        protected Dictionary<string, object> values = new Dictionary<string, object>();

        public pb_SerializableObject(T obj)
        {
            // This must come first, because the default MemberNames reads type.
            type = obj.GetType();

            foreach (string member in MemberNames())
            {
                // A member that pb_Reflection cannot read gets no entry, so ApplyProperties leaves
                // it unchanged on the target.
                if (pb_Reflection.TryGetValue(obj, member, out object value))
                    values[member] = value;
            }
        }

        public pb_SerializableObject(SerializationInfo info, StreamingContext context)
        {
            // GetObjectData writes the assembly-qualified name, which lets Type.GetType find types
            // outside this assembly.
            type = Type.GetType((string)info.GetValue("type", typeof(string)));
            values = (Dictionary<string, object>)info.GetValue("values", typeof(Dictionary<string, object>));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("type", type.AssemblyQualifiedName, typeof(string));
            info.AddValue("values", values, typeof(Dictionary<string, object>));
        }

        public void ApplyProperties(object target)
        {
            foreach (KeyValuePair<string, object> kv in values)
                pb_Reflection.SetValue(target, kv.Key, kv.Value);
        }

        protected virtual IEnumerable<string> MemberNames()
        {
            // A private field counts only when it has [SerializeField]. Fields declared in
            // UnityEngine namespaces, such as those of engine base classes, are left out.
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                    && !(f.DeclaringType.Namespace ?? "").StartsWith("UnityEngine"))
                .Select(f => f.Name);
        }
    }
}
