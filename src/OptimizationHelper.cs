using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An entry of the optimization list: its name and time texts.
/// </summary>
public class OptimizationHelper : MonoBehaviour
{
    public Text actionName;
    public Text time;
}
