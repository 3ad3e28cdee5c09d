/*
 * Shapes how Json.NET writes and reads the level. CreateContract picks a converter or contract for
 * each type, CreateProperties trims the member lists of scripts and engine value types, and
 * CreateProperty drops members marked pb_JsonIgnore. The nested converter turns a reference to an
 * engine object into null. Whether a type belongs to the engine is judged only by its namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace GILES.Serialization
{
    /// <summary>
    /// Tells Json.NET how to write the level: vectors and quaternions as their components, engine
    /// value types as their writable members, references to engine objects (objects, transforms,
    /// materials...) as null, scripts as their own members only, every ISerializable through its
    /// GetObjectData, and nothing marked pb_JsonIgnore.
    /// </summary>
    public class pb_ContractResolver : DefaultContractResolver
    {
        private static readonly Type[] vectorTypes = { typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion) };

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);

            // The order of these tests decides the result. A Transform (namespace UnityEngine)
            // gets the null converter. A project script such as OffsetHolder (namespace GILES)
            // falls through and keeps the default contract. Only an object contract that reaches
            // the last test is swapped for the ISerializable contract, so pb_SerializableObject is
            // written through GetObjectData.
            if (vectorTypes.Contains(objectType))
                contract.Converter = new pb_VectorConverter();
            else if (typeof(UnityEngine.Object).IsAssignableFrom(objectType) && IsEngineType(objectType))
                contract.Converter = new EngineObjectConverter();
            else if (contract is JsonObjectContract && typeof(ISerializable).IsAssignableFrom(objectType))
                return CreateISerializableContract(objectType);

            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IEnumerable<JsonProperty> properties = base.CreateProperties(type, memberSerialization);

            // For a script this keeps only the members declared outside the engine, which leaves
            // out MonoBehaviour's own properties. For an engine value type it keeps the writable
            // members and drops any member typed as that type itself.
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                properties = properties.Where(p => !IsEngineType(p.DeclaringType));
            else if (IsEngineType(type))
                properties = properties.Where(p => p.Writable && p.PropertyType != type);

            return properties.ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);

            if (member.GetCustomAttribute<pb_JsonIgnoreAttribute>() != null
                || property.PropertyType.GetCustomAttribute<pb_JsonIgnoreAttribute>() != null)
                property.Ignored = true;

            return property;
        }

        private static bool IsEngineType(Type type)
        {
            // A type with no namespace is never an engine type, and any namespace starting with
            // UnityEngine counts, UnityEngine.UI included.
            return type != null && type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
        }

        /// <summary>
        /// Writes an engine object reference as null and reads it back as null.
        /// </summary>
        private class EngineObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return true;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteNull();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Skip moves past the whole value, nested objects included, so the reader stays in
                // step with the rest of the file.
                reader.Skip();
                return null;
            }
        }
    }
}
