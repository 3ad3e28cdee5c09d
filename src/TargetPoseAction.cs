using System;
using System.Runtime.Serialization;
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
