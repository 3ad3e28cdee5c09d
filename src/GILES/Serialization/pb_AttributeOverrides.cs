using UnityEngine;

namespace GILES.Serialization
{
	/// <summary>
	/// Used to provide a manual override with the given text when appearing in inspector
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class pb_InspectorNameAttribute : System.Attribute
	{
		public readonly string name;

		public pb_InspectorNameAttribute(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// Overrides the Newtonsoft.Json serializer in order to skip converting a class or field
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true, Inherited = true)]
	public class pb_JsonIgnoreAttribute : System.Attribute
	{
		
	}
}
