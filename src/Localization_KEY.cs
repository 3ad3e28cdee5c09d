/*
 * Component that attaches a string KeyID to a GameObject, addable from the component menu.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Sample Toolmaker/Localization Key")]
public class Localization_KEY : MonoBehaviour
{
    public string KeyID;
}
