using System;
using System.Runtime.Serialization;

/// <summary>
/// Position step that is done only after the object has stayed in the target pose for holdTime
/// seconds without a break.
/// </summary>
[Serializable]
public class HoldPositionAction : PositionAction
{
    public float holdTime = 2f;

    protected override float RequiredHold
    {
        get { return holdTime; }
    }

    public void SetHoldTime(string value) { holdTime = value.StoF(); }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("holdTime", holdTime);
    }

    public HoldPositionAction()
    {
    }

    public HoldPositionAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        holdTime = info.GetSingle("holdTime");
    }
}
