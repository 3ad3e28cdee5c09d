/*
 * Holds the shared Json.NET settings and serializer, and a factory that picks a specialised
 * serializable wrapper for a Unity object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Newtonsoft.Json.Serialization;


namespace GILES.Serialization
{
	public static class pb_Serialization
	{
		/// <summary>
		/// Ignore drops references that loop back, and Objects writes a type name for each object
		/// so polymorphic values come back as their own type.
		/// </summary>
		public static readonly JsonSerializerSettings ConverterSettings = new JsonSerializerSettings() {
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ContractResolver = new pb_ContractResolver() {  }
            , TypeNameHandling = TypeNameHandling.Objects
			};

		public static readonly JsonSerializer Serializer = JsonSerializer.Create(ConverterSettings);

		/// <summary>
		/// Checks run in order and the first match wins; any other object goes into the generic
		/// pb_SerializableObject&lt;T&gt; wrapper.
		/// </summary>
		public static pb_ISerializable CreateSerializableObject<T>(T obj)
		{
			if (obj is Camera)
			{
				return new pb_CameraComponent(obj as Camera);
			}

			if (obj is MeshFilter)
			{
				return new pb_MeshFilter(obj as MeshFilter);
			}
			if (obj is MeshCollider)
			{
				return new pb_MeshCollider(obj as MeshCollider);
			}			
			
			if (obj is MeshRenderer)
			{
				return new pb_MeshRenderer(obj as MeshRenderer);
			}
			
			return new pb_SerializableObject<T>(obj);
		}
	}
}
