using UnityEngine;

/// <summary>
/// Holds the offset by which the play area was moved after start; grabbable items take it off
/// their start pose when they are reset.
/// </summary>
public class ControllerToIris : MonoBehaviour
{
    public Vector3 lateRepositionOffset;
}
