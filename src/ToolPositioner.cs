/*
 * Keeps a registry of tools: the fixed tools array plus generic tools created on demand from a
 * hash. For each generic tool it builds a hidden "_blue" ghost copy under ToolParent, with
 * rim-light materials, no colliders of its own and a box collider around its renderers. It then
 * makes sure the original carries the physics and interaction components needed to pick it up.
 * Name lookups search the fixed tools first, then generic ones.
 */
using System.Linq;
using GILES;
using UnityEngine;
using System.Collections.Generic;

public class ToolPositioner : MonoBehaviour
{

	public static ToolPositioner instance;

	public GameObject[] tools;

	public Material RimLight;

	public Transform ToolParent;

	private readonly Dictionary<string, GameObject> genericTools = new();
	
	private void Awake()
	{
		// The first instance to wake keeps the static slot; every listed tool starts hidden.
		if (!instance)
		{
			instance = this;
		}
		foreach (GameObject obj in tools)
		{
			obj.SetActive(false);
		}
	}

	public void hideAllTool()
	{
		if (!instance)
		{
			instance = this;
		}
		foreach (GameObject obj in tools)
		{
			obj.SetActive(false);
		}
	}

	public bool IsTool(GameObject tool)
	{
		// True for listed tools, registered generic tools, or any object carrying ToolGO.
		return tools.Contains(tool) || genericTools.ContainsValue(tool) || tool.GetComponent<ToolGO>();
	}

	public void EditToolPositions()
	{
		pb_Selection.Clear();
		pb_Scene.instance.EditToolsToggle(tools);
	}

	public GameObject GetToolByName(string tool)
	{
		foreach (GameObject listed in tools)
		{
			if (listed.name == tool)
			{
				return listed;
			}
		}
		
		foreach (GameObject generic in genericTools.Values.ToArray())
		{
			if (generic.name == tool)
			{
				return generic;
			}
		}
		return null;
	}

	public GameObject GetToolBlue(GameObject tool)
	{
		// Matches the first CollisionEvents child under ToolParent, inactive ones included, whose
		// name contains the tool name, so "Wrench" would also match "BigWrench_blue". The fallback
		// GameObject.Find only sees active objects.
		foreach (CollisionEvents collisionEvents in ToolParent.GetComponentsInChildren<CollisionEvents>(true))
		{
			if (collisionEvents.name.Contains(tool.name))
			{
				return collisionEvents.gameObject;
			}
		}
		return GameObject.Find(tool.name + "_blue");
	}

	public GameObject GetGenericTool(string toolHash)
	{
		// Cached per hash; the original object is returned, not its ghost.
		if (genericTools.ContainsKey(toolHash))
		{
			return genericTools[toolHash];
		}

		var original = pb_MonoBehaviourSingleton<HashingManager>.instance.GetGOFromHash(toolHash);	
		
		genericTools.Add(toolHash, original);

		GameObject blue = Instantiate(original);
		RecursiveBlueJob(blue.transform);
		blue.SetActive(false);
		
		blue.name = original.name + "_blue";
		blue.transform.SetParent(ToolParent, true);
		blue.AddComponent<LerpToMe>();
		blue.AddComponent<CollisionEvents>();
		BoxCollider boxCollider = blue.AddComponent<BoxCollider>();
		// Bounds are gathered from the ghost's renderers, starting from a 1 m cube at its position.
		Bounds bounds = new Bounds(blue.transform.position, Vector3.one);
		Renderer[] renderers = blue.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in renderers)
		{
			bounds.Encapsulate(renderer.bounds);
		}
		// The collider's center is converted from world space into the ghost's local space.
		boxCollider.center = blue.transform.InverseTransformPoint(bounds.center);
		boxCollider.size = bounds.size;
		
		StaticGO staticGO = original.GetComponent<StaticGO>();
		var rb = original.GetComponent<Rigidbody>();
		var oh = original.GetComponent<OffsetHolder>();
		var interactable = original.GetComponent<Valve.VR.InteractionSystem.Interactable>();
		var throwable = original.GetComponent<ThrowableCanDisable>();
		// The original loses StaticGO and gains a kinematic Rigidbody, OffsetHolder, Interactable
		// and ThrowableCanDisable where missing.
		if (staticGO)
		{
			Destroy(staticGO);
		}
		if (!rb)
		{
			original.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		}
		if (!oh)
		{
			original.gameObject.AddComponent<OffsetHolder>();
		}
		if (!interactable)
		{
			original.gameObject.AddComponent<Valve.VR.InteractionSystem.Interactable>();
		}
		if (!throwable)
		{
			original.gameObject.AddComponent<ThrowableCanDisable>();
		}

		return original;
	}

	/// <summary>
	/// Replaces every material slot with RimLight and destroys colliders through the whole
	/// hierarchy; Destroy takes effect at frame end.
	/// </summary>
	private void RecursiveBlueJob(Transform parent)
	{
		MeshRenderer meshRenderer = parent.GetComponent<MeshRenderer>();
		Collider collider = parent.GetComponent<Collider>();
		if (meshRenderer)
		{
			Material[] materials = meshRenderer.materials;
			for (int i = 0; i < materials.Length; i++)
			{
				materials[i] = RimLight;
			}
			meshRenderer.materials = materials;
		}
		if (collider)
		{
			Destroy(collider);
		}
		foreach (Transform child in parent)
		{
			RecursiveBlueJob(child);
		}
	}
}
