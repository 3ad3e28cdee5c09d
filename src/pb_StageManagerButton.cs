using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toolbar toggle of the course graph window; isOn tells whether the graph is open.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class pb_StageManagerButton : MonoBehaviour
{
    public bool isOn
    {
        get { return GetComponent<Toggle>().isOn; }
    }
}
