using UnityEngine;

/// <summary>
/// Marks a tool's ghost target, so ToolPositioner can find the ghost under its tool parent.
/// </summary>
public class CollisionEvents : MonoBehaviour
{
}
