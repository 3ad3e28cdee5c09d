using UnityEngine;

/// <summary>
/// Marks the badge of a shared (global) file in the asset browser.
/// </summary>
public class GlobalFile : MonoBehaviour
{
}
