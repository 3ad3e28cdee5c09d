// Stand-in for TypeReferences (outside package): a saved reference to a class, kept as the type's
// assembly-qualified name and resolved to the Type when read.
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace TypeReferences
{
    [Serializable]
    public class ClassTypeReference
    {
        [SerializeField, JsonProperty]
        private string classRef = "";

        public ClassTypeReference()
        {
        }

        /// <summary>
        /// Null when no type is set or the name no longer resolves.
        /// </summary>
        [JsonIgnore]
        public Type Type
        {
            get => string.IsNullOrEmpty(classRef) ? null : Type.GetType(classRef);
            set => classRef = value == null ? "" : value.AssemblyQualifiedName;
        }
    }
}
