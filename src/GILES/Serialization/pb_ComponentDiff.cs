using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace GILES.Serialization
{
	/// <summary>
	/// Records per-component property changes made at edit time. Component references cannot be
	/// serialized, so they are stored as component types plus a parallel list of value dictionaries
	/// and re-bound to live components by ApplyPatch.
	/// </summary>
	public class pb_ComponentDiff : ISerializable
	{
		/// <summary>
		/// Serialized Variables, in addition to the modified dictionary
		/// </summary>
		public Dictionary<Component, Dictionary<string, object>> modifiedValues;

		private List<Type> keys;
		private List<Dictionary<string, object>> values;

        public pb_ComponentDiff()
        {
			this.modifiedValues = new Dictionary<Component, Dictionary<string, object>>();
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Ensure the dictionary has no null value types
			if(this.modifiedValues == null)
			{
				this.modifiedValues = new Dictionary<Component, Dictionary<string, object>>();
			}

			// Keys and values are enumerated from the same dictionary, so index i of "components"
			// pairs with index i of "values". ApplyPatch relies on this pairing.
			var typeList = this.modifiedValues.Keys.Select(x => x.GetType()).ToList();
			// Save the component types for later recreation
			info.AddValue("components", typeList, typeof(List<Type>));
			//Generates a list of the dictionary values, as Unity components cannot be serialized
			info.AddValue("values", this.modifiedValues.Values.ToList(), typeof(List<Dictionary<string, object>>));
		}

		/// <summary>
		/// Deserialization constructor
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public pb_ComponentDiff(SerializationInfo info, StreamingContext context)
		{
			this.modifiedValues = new Dictionary<Component, Dictionary<string, object>>();

			// modifiedValues stays empty after deserialization until ApplyPatch binds these types
			// to real components on a target.
			this.keys = (List<Type>)info.GetValue("components", typeof(List<Type>));
			this.values = (List<Dictionary<string, object>>)info.GetValue("values", typeof(List<Dictionary<string, object>>));
		}

		/// <summary>
		/// A more efficient method of serializing 1 dictionary value without recreating the entire dictionary
		/// Instead, we just add the changed value to the corresponding entry in the modifiedValues
		/// </summary>
		/// <param name="component"></param>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public static void AddDiff(Component component, string name, object value)
		{
			GameObject GO = component.gameObject;
			// Adds pb_MetaDataComponent when it is missing, so the first diff on an object also
			// creates its metadata holder.
			pb_MetaDataComponent metadataComp = GO.GetComponent<pb_MetaDataComponent>();
			
			if (metadataComp == null)
			{
				metadataComp = GO.AddComponent<pb_MetaDataComponent>();
			}
			
			pb_ComponentDiff diff = metadataComp.metadata.componentDiff;
			
			// The dictionary holds <Component, <Name, value> >
			if (diff.modifiedValues.TryGetValue(component, out Dictionary<string, object> modifiedProperties))
			{
				// Holds <Name, value>
				if (modifiedProperties.ContainsKey(name))
				{
					// Last write wins: setting the same property twice keeps only the newest
					// value.
					modifiedProperties[name] = value;
				}
				else // A new modified value has been added
				{
					modifiedProperties.Add(name, value);
				}
			}
			else // There isnt an entry for this component, therefore create a new one
			{
				diff.modifiedValues.Add(component, new Dictionary<string, object>() { { name, value } });
			}
		}

		/// <summary>
		/// Applies the deserialized diff to the target GameObject.
		/// This will overwrite any preset values with the saved changed values.
		/// This should be applied only at the load step, as applying it as soon as possible
		/// stops other components deserializing in the right order.
		/// </summary>
		/// <param name="target"></param>
		public void ApplyPatch(GameObject target)
        {
			// No type without the corresponding value
            if (this.keys.Count < 1 || this.values.Count != this.keys.Count)
            {
                return;
            }

            // We just deserialized this nested class, therefore we must reinitalise
            this.modifiedValues = new Dictionary<Component, Dictionary<string, object>>();

            var count = this.keys.Count;

			// Counts how many saved entries of each type have been matched so far. The nth entry
			// of a type (from 0) goes to the nth component GetComponents returns for that type.
			// For example, keys [A, B, A] use A[0], B[0] and then A[1].
			Dictionary<Type, int> componentIndexes = new Dictionary<Type, int>();

			for (int i = 0; i < count; i++)
			{
				var components = target.GetComponents(this.keys[i]);

				if (components.Length == 0)
				{
					// A type with no component on the target is skipped before its counter is
					// started or advanced.
					continue;
				}

				// This holds a logging structure that stores the correct index for the GetComponents method.
				// This array is stored in ascending order, so by keeping a counter we always get the right one

				if (componentIndexes.ContainsKey(this.keys[i]))
				{
					componentIndexes[this.keys[i]] += 1;
				}
				else
				{
					componentIndexes.Add(this.keys[i], 0);
				}

				// Ensure no index out of bounds.
				var safeIndex = Math.Min(componentIndexes[this.keys[i]], components.Length - 1);

				// Now, by a combination of GetComponents and the safeIndex, we get the approprate instance from
				// the object we are modifying
				this.modifiedValues.Add(components[safeIndex], this.values[i]);
				
				// Apply the patch
				foreach(var kvp in this.values[i])
				{
					// Crafted to fit any object with this modifier set of attributes
					pb_Reflection.SetValue(components[safeIndex], kvp.Key, kvp.Value);
				}
			}		
        }
	}
}
