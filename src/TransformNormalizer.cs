/*
 * Draws editor gizmos showing rotation limits. For each min/max pair, it temporarily turns the
 * transform about one of its axes, draws a line along another axis, and turns it back. The
 * properties return Euler angles passed through Macro.ClampAngle.
 */
using NaughtyAttributes;
using UnityEngine;

public class TransformNormalizer : MonoBehaviour
{
    /// <summary>
    /// MinMaxSlider stores a range as x for the minimum and y for the maximum, each within -20 to
    /// 20 degrees in the inspector.
    /// </summary>
    [MinMaxSlider(-20f,20f)]
    public Vector2 limitX;
    [MinMaxSlider(-20f, 20f)]
    public Vector2 limitY;
    [MinMaxSlider(-20f, 20f)]
    public Vector2 limitZ;
    public Vector3 normalEulerAngles { get { return Macro.ClampAngle(transform.eulerAngles); } }
    public Vector3 normalLocalEulerAngles { get { return Macro.ClampAngle(transform.localEulerAngles); } }
    /// <summary>
    /// The getter returns the clamped angles, but the setter writes the raw value straight to the
    /// transform.
    /// </summary>
    public Vector3 localEulerAngles { get { return normalLocalEulerAngles; } set { transform.localEulerAngles = value; } }
    /// <summary>
    /// The length, in world units, of each gizmo line.
    /// </summary>
    public float gizmoSize = 0.1f;
    private void OnDrawGizmos()
    {
        // The gizmos are drawn by actually rotating the transform, so the rotation is saved here
        // and assigned back at the end, leaving no lasting change.
        Quaternion rot = transform.rotation;
        Gizmos.color = Color.green;
        // limitX turns about the up axis and shows forward in green; limitY turns about forward
        // and shows right in blue; limitZ turns about right and shows up in red. Each range gives
        // two lines, one for each end.
        transform.Rotate(transform.up, limitX.x);
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * gizmoSize);
        transform.Rotate(transform.up, -limitX.x);
        transform.Rotate(transform.up, limitX.y);
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * gizmoSize);
        transform.Rotate(transform.up, -limitX.y);

        Gizmos.color = Color.blue;
        transform.Rotate(transform.forward, limitY.x);
        Gizmos.DrawLine(transform.position, transform.position + transform.right * gizmoSize);
        transform.Rotate(transform.forward, -limitY.x);
        transform.Rotate(transform.forward, limitY.y);
        Gizmos.DrawLine(transform.position, transform.position + transform.right * gizmoSize);
        transform.Rotate(transform.forward, -limitY.y);

        Gizmos.color = Color.red;
        transform.Rotate(transform.right, limitZ.x);
        Gizmos.DrawLine(transform.position, transform.position + transform.up * gizmoSize);
        transform.Rotate(transform.right, -limitZ.x);
        transform.Rotate(transform.right, limitZ.y);
        Gizmos.DrawLine(transform.position, transform.position + transform.up * gizmoSize);
        transform.Rotate(transform.right, -limitZ.y);
        transform.rotation = rot;
    }
}
