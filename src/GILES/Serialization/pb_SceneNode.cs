/*
 * Captures a GameObject hierarchy as a tree of nodes and drives its custom JSON-serializable form
 * through ISerializable. The GameObject constructor reads the live object: name, hash, metadata,
 * transform flags and offsets, a MeshRenderer wrapper, then recurses into each child.
 * GetObjectData writes core keys plus optional keys pulled from helper components, each optional
 * group inside its own try block. The deserialization constructor reads the core keys directly and
 * picks optional keys out by enumerating every entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.UI;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace GILES.Serialization
{
	/// <summary>
	/// Defines the 'standard' attributes of a GameObject - translation, name, rotation, scale, tag and layer.
	/// Basic heirarchical implementation - meshfilter/meshrenderers are applied to the children of a gameobject
	/// this has to be changed in order to fit the loader.
	/// </summary>
	[Serializable]
	public class pb_SceneNode : ISerializable
	{
		public string name;
		public string hash;
		public string rename;
		public pb_Transform transform;
		public Vector3 localPos;
		// Convex state holder
		public object convex;
		// Trigger state holder
		public object trigger;
		// Changed Texture Holder
		public ChangedTextureHolder changedTexture;
		public List<pb_SceneNode> children; // dupe of Transform children, but is serialized as heap, so recursion OK!
		public pb_MetaData metadata;
		/// <summary>
		/// The GameObject constructor only ever adds a MeshRenderer wrapper here.
		/// </summary>
		public List<pb_ISerializable> components;

		/// <summary>
		/// Set only by the GameObject constructor, so it is null on deserialized nodes;
		/// ToGameObject then returns null.
		/// </summary>
		private GameObject thisGO;

		public pb_SceneNode()
		{
			
		}

		/// <summary>
		/// Implementation of the ISerialize interface - explicitly creating the serialzier
		/// solves the large size issue
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// this is the label of this value in the final serialized object
			info.AddValue ("name", name, typeof(string));

			// This has to be applied before the localPos
			try
			{
                // With no HashHolder the dereference throws and is caught, so the "hash" key is
                // omitted and the reader leaves hash null.
                info.AddValue("hash", this.thisGO.GetComponent<HashHolder>().Hash, typeof(string));
            }
			catch(Exception e)
            {

            }

			try
			{
				// These Positioner keys are written here but not read back by this class's
				// deserialization constructor.
				Positioner positioner = this.thisGO.GetComponent<Positioner>();
				if(positioner)
                {
					info.AddValue("stage", positioner.ActiveInStage, typeof(int));
					info.AddValue("finalpos", positioner.FinalPosition, typeof(Vector3));
					info.AddValue("finalrot", positioner.FinalRotation, typeof(Vector3));
					info.AddValue("finalfwd", positioner.FinalForward, typeof(Vector3));
					info.AddValue("finalrgt", positioner.FinalRight, typeof(Vector3));
					info.AddValue("final_up", positioner.FinalUp, typeof(Vector3));
					info.AddValue("tolp", positioner.TolerancePos, typeof(float));
					info.AddValue("tolr", positioner.ToleranceRot, typeof(float));
				}
			}
			catch(Exception e)
            {

            }

			try 
			{
				TargetHolder targetHolder = this.thisGO.GetComponent<TargetHolder>();

                if (targetHolder)
                {
                    info.AddValue("holderIndex", targetHolder.targetIndex, typeof(int));
                }
			}
			catch(Exception e)
            {
				
            }
			
			// A slight hack creates a pb_Serialization.Transform as the JSON.net serializer
			// doesn't follow references
			info.AddValue ("transform", transform, typeof(pb_Transform));
			// Not guarded by a try, so serializing a node with no thisGO throws here.
			info.AddValue ("localPos", thisGO.transform.localPosition, typeof(Vector3));

			try
			{
				// Searches the root and then its descendants, taking the first MeshCollider found.
				MeshCollider meshCollider = thisGO.GetComponentInChildren<MeshCollider>();

                if (meshCollider)
                {
					info.AddValue("convex", meshCollider.convex, typeof(bool));
					info.AddValue("trigger", meshCollider.isTrigger, typeof(bool));
				}
			}
			catch(Exception e)
            {

            }

			try
			{
				RenameObject renameObj = thisGO.GetComponent<RenameObject>();

                if (renameObj)
                {
					// A null or empty name writes no key, so rename stays null after loading.
					if(!string.IsNullOrEmpty(renameObj.NewName))
                    {
						info.AddValue("rename", renameObj.NewName, typeof(string));
					}
                }
			}
			catch(Exception e)
            {

            }

			try
			{
				MeshRenderer renderer = thisGO.GetComponent<MeshRenderer>();

				if(renderer)
				{
					Material[] materials = renderer.materials;

					if (materials != null)
					{
						var index = 0;
						foreach (var mat in materials)
						{
							// The lookup is on the GameObject, not on mat, so every pass finds the
							// same holder.
							ChangedTextureHolder thisMaterial = this.thisGO.GetComponent<ChangedTextureHolder>();

							if (thisMaterial)
							{
								info.AddValue("cth", thisMaterial, typeof(ChangedTextureHolder));
							}
							index++;
						}
					}
				}

			}
			catch(Exception e)
            {
				
            }
			
			info.AddValue ("children", children, typeof(List<pb_SceneNode>));
			info.AddValue ("components", components, typeof(List<pb_SerializableObject<Component>>));
			info.AddValue ("metadata", metadata, typeof(pb_MetaData));
		}

		public pb_SceneNode(SerializationInfo info, StreamingContext context)
		{
			// GetValue throws when a key is absent, so these four keys must be present in every
			// serialized node.
			this.name = (string)info.GetValue ("name", typeof(string));
			this.transform = (pb_Transform)info.GetValue("transform", typeof(pb_Transform));
			this.children = (List<pb_SceneNode>)info.GetValue("children", typeof(List<pb_SceneNode>));
			this.localPos = (Vector3)info.GetValue ("localPos", typeof(Vector3));
			
			// code smells bad but will wombat for now :(
			var enumerator = info.GetEnumerator();
			// Enumerating every entry lets optional keys be picked up without failing on the
			// missing ones.
			while(enumerator.MoveNext())
			{
				var current = enumerator.Current;
				// A failing entry is caught and skipped, and the remaining entries are still read.
				try
				{
					if (current.Name == "cth")
					{
						var value = current.Value.ToString();
						// The entry's text form is parsed again as JSON into a
						// ChangedTextureHolder.
						this.changedTexture = JsonConvert.DeserializeObject<ChangedTextureHolder>(value);
					}

					if (current.Name == "hash")
                    {
						this.hash = current.Value.ToString();
                    }

					if(current.Name == "rename")
                    {
						this.rename = current.Value.ToString();
                    }

					if(current.Name == "trigger")
                    {
						// Stored as a boxed bool, so trigger and convex stay null when their key
						// was not written.
						this.trigger = Convert.ToBoolean(current.Value);
                    }

					if(current.Name == "convex")
                    {
						this.convex = Convert.ToBoolean(current.Value);
                    }

					if(current.Name == "metadata")
					{
						this.metadata = (pb_MetaData)info.GetValue("metadata", typeof(pb_MetaData));
					}

					if (current.Name == "components")
                    {
						/*
						Weakly typed metadeserialization.
						*/
						var cotComponents = Newtonsoft.Json.JsonConvert.DeserializeObject<List<pb_SerializableObject<Component>>>
							(current.Value.ToString());

						List<pb_ISerializable> iSerializables = new List<pb_ISerializable>();
						// required to resolve c# interface typing
						iSerializables.AddRange(cotComponents);
						this.components = iSerializables;
					}
				}
				catch(Exception e)
                {
					
                }

			}
			
		}

		/// <summary>
		/// Adds a HashHolder and a pb_MetaDataComponent to each object that lacks them, so building
		/// a node changes the scene.
		/// </summary>
		public pb_SceneNode(GameObject root)
		{
			thisGO = root;

			name = root.name;

			if (root.GetComponent<HashHolder>())
            {
				hash = root.GetComponent<HashHolder>().Hash;
            }
			else
            {
				hash = root.AddComponent<HashHolder>().Hash;
            }
				
			// Connect a component serialzier for any serializable component
			components = new List<pb_ISerializable> ();

			// Creates the working metadata of the GO 
			var metadataComp = root.GetComponent<pb_MetaDataComponent>();

			if (metadataComp == null)
			{
				metadataComp = root.AddComponent<pb_MetaDataComponent>();
			}

			metadata = metadataComp.metadata;

			var AT = metadata.assetType;

			var renderer = root.GetComponent<MeshRenderer>();

			if (renderer != null)
			{
				components.Add(pb_Serialization.CreateSerializableObject(renderer));
			}
			

			transform = new pb_Transform();
			transform.SetTRS(root.transform);			
			// Each flag is true only when the matching marker component is present.
			transform.isStatic = (root.GetComponent<StaticGO>()) ? true: false;

			transform.isTool = (root.GetComponent<ToolGO>()) ? true : false;

			transform.isRestArea = (root.GetComponent<RestArea>()) ? true : false;

			try
			{
				// Throws when there is no OffsetHolder; the catch leaves the field at its default.
				// Each offset has its own try, so one failure doesn't skip the others.
				transform.offset = root.GetComponent<OffsetHolder>().Offset;
			}
			catch (Exception e) 
			{

			}
			
			try
			{
				transform.rotoffset = root.GetComponent<OffsetHolder>().Rotation;
			}
			catch (Exception e)
			{

			}
			
			try
			{
				transform.leftoffset = root.GetComponent<OffsetHolder>().LeftOffset;
			}
			catch (Exception e)
			{

			}
			
			try
			{
				transform.leftrotoffset = root.GetComponent<OffsetHolder>().LeftRotation;
			}
			catch (Exception e)
			{

			}
			
			children = new List<pb_SceneNode>();

			foreach (Transform t in root.transform)
			{
				// Recursion builds the whole subtree depth-first, with children in transform
				// order.
				children.Add(new pb_SceneNode(t.gameObject));
			}
		}

		public GameObject ToGameObject() { return thisGO; }

		/// <summary>
		/// Explicit cast returns the same thing as ToGameObject.
		/// </summary>
		public static explicit operator GameObject(pb_SceneNode node) { return node.ToGameObject(); }
	}
}
