using UnityEngine;

/// <summary>
/// Holds the node name of a takt-time row.
/// </summary>
public class ShowSelection : MonoBehaviour
{
    public string actionName;
}
