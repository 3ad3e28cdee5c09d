using UnityEngine;

/// <summary>
/// Marks a hand model driven by the tracked hand skeleton; TwoHandGrab lists them.
/// </summary>
public class HandCopySkelet : MonoBehaviour
{
}
