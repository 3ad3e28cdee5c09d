using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Moves the object on the first input to targetPosition/targetRotation (in its parent's space)
/// over timeToMove seconds, then passes the flow on. With HandMove the object may be in a hand,
/// which lets go of it first.
/// </summary>
[Serializable]
public class MoveAction : TargetPoseAction
{
    public float timeToMove = 1f;
    public bool HandMove;

    GameObject cachedGO;
    Vector3 startPosition;
    Vector3 startRotation;

    public override void Triggered(string id)
    {
        // The first input brings the object; only the flow input starts the step.
        if (inPuts.Count > 1 && id == GetInput())
        {
            return;
        }
        base.Triggered(id);
        StartCoroutine(Move());
    }

    IEnumerator Move()
    {
        GameObject go = GetInputGO();
        if (go)
        {
            if (HandMove && go.GetComponent<ThrowableCanDisable>())
            {
                go.GetComponent<ThrowableCanDisable>().ForceDrop();
            }
            Vector3 fromPosition = go.transform.localPosition;
            Quaternion fromRotation = go.transform.localRotation;
            for (float t = 0; t < timeToMove; t += Time.deltaTime)
            {
                go.transform.localPosition = Vector3.Lerp(fromPosition, targetPosition, t / timeToMove);
                go.transform.localRotation = Quaternion.Slerp(fromRotation, Quaternion.Euler(targetRotation), t / timeToMove);
                yield return null;
            }
            FinalPosition();
        }
        TriggerOutput(outPuts[0].name);
    }

    /// <summary>
    /// The object linked to the first input. A newly bound object's pose is kept as its start pose.
    /// </summary>
    public GameObject GetInputGO()
    {
        GameObject go = PositionAction.InputObject(this);
        if (go && go != cachedGO)
        {
            cachedGO = go;
            startPosition = go.transform.localPosition;
            startRotation = go.transform.localEulerAngles;
        }
        return cachedGO;
    }

    public void SetTimeToMove(string value) { timeToMove = value.StoF(); }

    public void OnHandMoveChanged(bool value) { HandMove = value; }

    /// <summary>
    /// Takes the object's current pose as the target.
    /// </summary>
    public override void FillCurrentTransform()
    {
        if (GetInputGO())
        {
            TakePose(cachedGO, cachedGO.transform.parent);
        }
    }

    public void FinalPosition()
    {
        if (GetInputGO())
        {
            cachedGO.transform.localPosition = targetPosition;
            cachedGO.transform.localEulerAngles = targetRotation;
        }
    }

    /// <summary>
    /// Puts the object back at its start pose. An object bound only now is already there.
    /// </summary>
    public void StartPosition()
    {
        if (!cachedGO)
        {
            GetInputGO();
            return;
        }
        cachedGO.transform.localPosition = startPosition;
        cachedGO.transform.localEulerAngles = startRotation;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("timeToMove", timeToMove);
        info.AddValue("HandMove", HandMove);
    }

    public MoveAction()
    {
    }

    public MoveAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        timeToMove = info.GetSingle("timeToMove");
        HandMove = info.GetBoolean("HandMove");
    }
}
