using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Tool step where the tool is held on the target until the torque is reached: the torque grows
/// to torqueNm over holdTime seconds in the pose (shown on the digital wrench), and the step ends
/// when the tool leaves the pose. Released more than holdTolerance seconds early the torque is
/// low, held that much longer it is high; either is a penalty.
/// </summary>
[Serializable]
public class HoldToolAction : ToolAction
{
    public float torqueNm;
    public float holdTime = 2f;
    public float holdTolerance = 0.5f;

    internal bool low;
    internal bool high;
    internal bool isPenalty;

    float held;

    public override void Triggered(string id)
    {
        base.Triggered(id);
        held = 0;
        low = high = isPenalty = false;
    }

    protected override void ToolUpdate(bool inPose)
    {
        if (inPose)
        {
            held += Time.deltaTime;
            timeInUse += Time.deltaTime;
            if (TorqueWrenchDigital.instance)
            {
                TorqueWrenchDigital.instance.SetTorque(Mathf.RoundToInt(torqueNm * held / holdTime));
            }
            return;
        }
        if (held <= 0)
        {
            return;
        }

        low = held < holdTime - holdTolerance;
        high = held > holdTime + holdTolerance;
        isPenalty = low || high;
        TriggerOutput(outPuts[0].name);
    }

    public void SetTorque(string value) { torqueNm = value.StoF(); }

    public void SetHoldTime(string value) { holdTime = value.StoF(); }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("torqueNm", torqueNm);
        info.AddValue("holdTime", holdTime);
    }

    public HoldToolAction()
    {
    }

    public HoldToolAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        torqueNm = info.GetSingle("torqueNm");
        holdTime = info.GetSingle("holdTime");
    }
}
