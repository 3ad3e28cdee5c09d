using UnityEngine;

/// <summary>
/// Marks a collector drop area that already holds a node.
/// </summary>
public class Reserved : MonoBehaviour
{
}
