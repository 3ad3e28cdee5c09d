using System;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Waits countdown seconds, then passes the flow on. time is the field the wait is typed in.
/// </summary>
[Serializable]
public class CountdownAction : ActionObject
{
    public float countdown = 5f;
    public InputField time;

    protected void Awake()
    {
        action = GetType().Name;
    }

    public override void Triggered(string id)
    {
        base.Triggered(id);
        Invoke(nameof(Done), countdown);
    }

    void Done()
    {
        TriggerOutput(outPuts[0].name);
    }

    public void OnTimeChanged(string value) { countdown = value.StoF(); }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("countdown", countdown);
        info.AddValue("time", time.text);
    }

    public CountdownAction()
    {
    }

    public CountdownAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        countdown = info.GetSingle("countdown");
        // The typed text comes back on a field of the loaded node's object, where the loader reads it.
        time = GameObject.Find(ID).AddComponent<InputField>();
        time.text = info.GetString("time");
    }
}
