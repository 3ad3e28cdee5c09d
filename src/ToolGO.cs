/*
 * Marker component: ToolPositioner.IsTool treats any object carrying it as a tool.
 */
using UnityEngine;

public class ToolGO : MonoBehaviour
{
	public GameObject blue;

	private void OnDestroy()
	{
	}
}
