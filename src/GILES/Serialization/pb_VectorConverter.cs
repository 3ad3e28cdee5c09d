/*
 * Reads and writes Unity vector and quaternion structs as flat JSON objects with x, y, z and w
 * fields.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace GILES.Serialization
{
	public class pb_VectorConverter : JsonConverter
	{
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,JsonSerializer serializer)
		{
			// The object is loaded whole, then the branch is chosen by the requested type.
			var jsonData = JObject.Load (reader); //load entire json object into memory
			//parse the json object manually to a vector or quaternion, as these are types from unity
			if (objectType == typeof(Vector2)) {return new Vector2 ( (float)jsonData.GetValue ("x"), (float)jsonData.GetValue ("y")); }
			if (objectType == typeof(Vector3)) {return new Vector3 ( (float)jsonData.GetValue ("x"), (float)jsonData.GetValue ("y"), (float)jsonData.GetValue ("z"));}
			if (objectType == typeof(Vector4)) {return new Vector4 ( (float)jsonData.GetValue ("x"), (float)jsonData.GetValue ("y"), (float)jsonData.GetValue ("z"), (float)jsonData.GetValue ("w"));}
			if (objectType == typeof(Quaternion)) {return new Quaternion ( (float)jsonData.GetValue ("x"), (float)jsonData.GetValue ("y"), (float)jsonData.GetValue ("z"), (float)jsonData.GetValue ("w"));}
			// Any other requested type yields a zero Vector3.
			return new Vector3 (0f, 0f, 0f);
		}	
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// For Vector3(1, 2, 3) this writes {"x":1,"y":2,"z":3}; a value of any other type
			// leaves an empty object.
			writer.WriteStartObject();
			if (value is Vector2 v2) { Write(writer, "x", v2.x); Write(writer, "y", v2.y); }
			if (value is Vector3 v3) { Write(writer, "x", v3.x); Write(writer, "y", v3.y); Write(writer, "z", v3.z); }
			if (value is Vector4 v4) { Write(writer, "x", v4.x); Write(writer, "y", v4.y); Write(writer, "z", v4.z); Write(writer, "w", v4.w); }
			if (value is Quaternion q) { Write(writer, "x", q.x); Write(writer, "y", q.y); Write(writer, "z", q.z); Write(writer, "w", q.w); }
			writer.WriteEndObject();
		}

		static void Write(JsonWriter writer, string name, float value) { writer.WritePropertyName(name); writer.WriteValue(value); }

		// Check for vector2 or quaternion
		public override bool CanConvert(Type objectType) { return typeof(Vector2).IsAssignableFrom(objectType) || typeof(Quaternion).IsAssignableFrom(objectType);}
	}
}
