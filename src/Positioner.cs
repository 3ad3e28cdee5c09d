using UnityEngine;

/// <summary>
/// Start and final pose of a training object (local position and Euler angles), with the
/// tolerances its final pose is checked against. The positioner panel's buttons save and restore
/// both poses; pb_SceneNode saves the final pose.
/// </summary>
public class Positioner : MonoBehaviour
{
    /// <summary>Stage in which the object takes part.</summary>
    public int ActiveInStage;
    public Vector3 StartPosition;
    public Vector3 StartRotation;
    public Vector3 FinalPosition;
    public Vector3 FinalRotation;
    /// <summary>World axes of the final pose.</summary>
    public Vector3 FinalForward;
    public Vector3 FinalRight;
    public Vector3 FinalUp;
    /// <summary>Allowed distance from the final position, in metres.</summary>
    public float TolerancePos = 0.05f;
    /// <summary>Allowed angle from the final rotation, in degrees.</summary>
    public float ToleranceRot = 10f;

    public void SaveStartPos()
    {
        StartPosition = transform.localPosition;
        StartRotation = transform.localEulerAngles;
    }

    public void SaveFinalPos()
    {
        FinalPosition = transform.localPosition;
        FinalRotation = transform.localEulerAngles;
        FinalForward = transform.forward;
        FinalRight = transform.right;
        FinalUp = transform.up;
    }

    public void RestoreStartPos()
    {
        transform.localPosition = StartPosition;
        transform.localEulerAngles = StartRotation;
    }

    public void RestoreFinalPos()
    {
        transform.localPosition = FinalPosition;
        transform.localEulerAngles = FinalRotation;
    }
}
