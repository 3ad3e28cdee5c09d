using System;
using System.Runtime.Serialization;
using System.Text;
using UnityEngine;

/// <summary>
/// Step done with a real tool on a serial control unit (the one on port selectedSerial): the unit
/// sends "1" when the tool starts and "0" when it stops. Run more than holdTolerance seconds
/// shorter than holdTime the result is low, that much longer high; either is a penalty. The pose
/// where the tool is used (targetPosition/targetRotation) is kept with the step and shown.
/// </summary>
[Serializable]
public class RealToolAction : TargetPoseAction
{
    public string selectedSerial = "";
    public float holdTime = 2f;
    public float holdTolerance = 0.5f;

    internal bool low;
    internal bool high;
    internal bool isPenalty;

    float runStart = -1;

    public override void Triggered(string id)
    {
        base.Triggered(id);
        low = high = isPenalty = false;
        runStart = -1;
        foreach (SerialControllerCustomDelimiter unit in FindObjectsOfType<SerialControllerCustomDelimiter>())
        {
            if (unit.portName == selectedSerial)
            {
                unit.messageListener = gameObject;
            }
        }
    }

    void OnMessageArrived(byte[] message)
    {
        if (!actionStarted)
        {
            return;
        }
        string text = Encoding.ASCII.GetString(message).Trim();
        if (text == "1")
        {
            actionRecognized = true;
            runStart = Time.time;
        }
        else if (text == "0" && runStart >= 0)
        {
            float ran = Time.time - runStart;
            timeInUse += ran;
            low = ran < holdTime - holdTolerance;
            high = ran > holdTime + holdTolerance;
            isPenalty = low || high;
            TriggerOutput(outPuts[0].name);
        }
    }

    public void SetSerial(string value) { selectedSerial = value; }

    public void SetHoldTime(string value) { holdTime = value.StoF(); }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("selectedSerial", selectedSerial);
        info.AddValue("holdTime", holdTime);
        info.AddValue("taktTime", taktTime);
    }

    public RealToolAction()
    {
    }

    public RealToolAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        selectedSerial = info.GetString("selectedSerial");
        holdTime = info.GetSingle("holdTime");
        taktTime = info.GetSingle("taktTime");
    }
}
