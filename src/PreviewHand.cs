using GILES;
using UnityEngine;

/// <summary>
/// The preview hand models (each with an "AttachPoint" child and a "Root" bone). Tells where a
/// hand's root must be to hold an object at its OffsetHolder grip.
/// </summary>
public class PreviewHand : MonoBehaviour
{
    public static PreviewHand Instance;

    public Transform leftHand;
    public Transform rightHand;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// World position of the hand root when the hand's attach point sits at the holder's grip
    /// (offset and rotation in the object's space).
    /// </summary>
    public Vector3 GetHandRootPos(OffsetHolder holder, bool left)
    {
        Transform hand = left ? leftHand : rightHand;
        Transform attachPoint = Macro.FindDeepChild(hand, "AttachPoint");
        Transform root = Macro.FindDeepChild(hand, "Root");
        // The root as seen from the attach point, in world units.
        Vector3 rootFromAttach = Quaternion.Inverse(attachPoint.rotation) * (root.position - attachPoint.position);

        Vector3 gripPos = holder.transform.TransformPoint(left ? holder.LeftOffset : holder.Offset);
        Quaternion gripRot = holder.transform.rotation * Quaternion.Euler(left ? holder.LeftRotation : holder.Rotation);
        return gripPos + gripRot * rootFromAttach;
    }
}
