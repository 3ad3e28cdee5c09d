using UnityEngine;

/// <summary>
/// Links a UI entry to the object it stands for (a scene object, a collector's object slot or an
/// asset such as a material).
/// </summary>
public class ReferenceSaver : MonoBehaviour
{
    public GameObject Reference;
    public Object ReferenceV2;
}
