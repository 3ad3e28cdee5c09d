using System;
using System.Runtime.Serialization;
using GILES;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A step with a target pose (targetPosition/targetRotation, in the space its type says), kept
/// with the course and shown in targetText.
/// </summary>
[Serializable]
public class TargetPoseAction : ActionObject
{
    public Vector3 targetPosition;
    public Vector3 targetRotation;
    public Text targetText;

    protected void Awake()
    {
        action = GetType().Name;
    }

    public void SetTaktTime(string value) { taktTime = value.StoF(); }

    /// <summary>
    /// Takes the pose of the object selected in the editor, in world space, as the target.
    /// </summary>
    public virtual void FillCurrentTransform()
    {
        if (pb_Selection.activeGameObject)
        {
            TakePose(pb_Selection.activeGameObject, null);
        }
    }

    /// <summary>
    /// Takes the object's pose in the frame's space (world space without one) as the target.
    /// </summary>
    protected void TakePose(GameObject go, Transform frame)
    {
        targetPosition = frame ? frame.InverseTransformPoint(go.transform.position) : go.transform.position;
        targetRotation = (frame ? Quaternion.Inverse(frame.rotation) * go.transform.rotation : go.transform.rotation).eulerAngles;
        RefreshTargetDisplay();
    }

    public virtual void RefreshTargetDisplay()
    {
        if (targetText)
        {
            targetText.text = targetPosition.ToString("F3") + "\n" + targetRotation.ToString("F1");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("targetPosition", targetPosition);
        info.AddValue("targetRotation", targetRotation);
    }

    public TargetPoseAction()
    {
    }

    public TargetPoseAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        targetPosition = (Vector3)info.GetValue("targetPosition", typeof(Vector3));
        targetRotation = (Vector3)info.GetValue("targetRotation", typeof(Vector3));
    }
}
