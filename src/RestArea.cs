using UnityEngine;

/// <summary>
/// Marks an object as a rest area; pb_SceneNode saves its presence.
/// </summary>
public class RestArea : MonoBehaviour
{
}
