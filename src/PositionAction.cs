using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Step done when the object on the first input reaches the target pose: its position within
/// tolerance and its up and forward axes within upoffset and fwdoffset (as distances of unit
/// vectors). The target is targetPosition/targetRotation in the object's parent space or, with
/// useObjectPositioning, localpos/localrot in the space of the object with selectedLocalHash.
/// oneHanded is kept with the step for the hand setup.
/// </summary>
[Serializable]
public class PositionAction : TargetPoseAction
{
    public float tolerance = 0.05f;
    public bool useObjectPositioning;
    public Vector3 localpos;
    public Vector3 localrot;
    public float upoffset = 0.2f;
    public float fwdoffset = 0.2f;
    public bool oneHanded;
    public string selectedLocalHash = "";

    internal GameObject cachedGO;
    GameObject referenceGO;
    Vector3 startPosition;
    Vector3 startRotation;
    float inPoseTime;

    /// <summary>
    /// Seconds the object must stay in the target pose.
    /// </summary>
    protected virtual float RequiredHold
    {
        get { return 0; }
    }

    public override void Triggered(string id)
    {
        // The first input brings the object; only the flow input starts the step.
        if (inPuts.Count > 1 && id == GetInput())
        {
            return;
        }
        base.Triggered(id);
        inPoseTime = 0;
        GetInputGO();
    }

    protected new void Update()
    {
        base.Update();
        if (!actionStarted || (!cachedGO && !GetInputGO()))
        {
            return;
        }

        if (isInFieldOfView(cachedGO))
        {
            actionRecognized = true;
        }

        TargetPose(out Vector3 position, out Quaternion rotation);
        Transform t = cachedGO.transform;
        if (Vector3.Distance(t.position, position) > tolerance
            || Vector3.Distance(t.up, rotation * Vector3.up) > upoffset
            || Vector3.Distance(t.forward, rotation * Vector3.forward) > fwdoffset)
        {
            inPoseTime = 0;
            return;
        }

        inPoseTime += Time.deltaTime;
        timeInUse += Time.deltaTime;
        if (inPoseTime >= RequiredHold)
        {
            TriggerOutput(outPuts[0].name);
        }
    }

    /// <summary>
    /// The target pose in world space.
    /// </summary>
    void TargetPose(out Vector3 position, out Quaternion rotation)
    {
        if (useObjectPositioning && !referenceGO)
        {
            referenceGO = HashingManager.instance.GetGOFromHash(selectedLocalHash);
        }
        bool relative = useObjectPositioning && referenceGO;
        Transform frame = relative ? referenceGO.transform : cachedGO.transform.parent;
        Vector3 p = relative ? localpos : targetPosition;
        Quaternion r = Quaternion.Euler(relative ? localrot : targetRotation);
        position = frame ? frame.TransformPoint(p) : p;
        rotation = frame ? frame.rotation * r : r;
    }

    /// <summary>
    /// The object linked to the first input. A newly bound object's pose is kept as its start pose.
    /// </summary>
    public GameObject GetInputGO()
    {
        GameObject go = InputObject(this);
        if (go && go != cachedGO)
        {
            cachedGO = go;
            startPosition = go.transform.localPosition;
            startRotation = go.transform.localEulerAngles;
        }
        return cachedGO;
    }

    /// <summary>
    /// The first object handed over by a GameObject, weld or tool node linked to the first input.
    /// </summary>
    internal static GameObject InputObject(ActionObject node)
    {
        string input = node.GetInput();
        if (input == null || !Controller.Instance.HasConnectionByEndpoint(input))
        {
            return null;
        }
        foreach (Connection c in Controller.Instance.GetConnectionsByEndPointId(input))
        {
            ActionObject from = Controller.Instance.GetActionByInOut(c.fromId);
            GameObject go = from is GameObjectAction g ? g.GetGameObject()
                : from is WeldAction w ? w.GetGameObject()
                : from is ToolAction t ? t.GetGameObject() : null;
            if (go)
            {
                return go;
            }
        }
        return null;
    }

    public void FinalPosition()
    {
        if (!GetInputGO())
        {
            return;
        }
        TargetPose(out Vector3 position, out Quaternion rotation);
        cachedGO.transform.position = position;
        cachedGO.transform.rotation = rotation;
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

    public void SetTolerance(string value) { tolerance = value.StoF(); }

    public void SetUpOffset(string value) { upoffset = value.StoF(); }

    public void SetFwdOffset(string value) { fwdoffset = value.StoF(); }

    public void OnObjectPositioningChanged(bool value) { useObjectPositioning = value; }

    public void OnOneHandedChanged(bool value) { oneHanded = value; }

    /// <summary>
    /// The select button: the object whose space the target is kept in.
    /// </summary>
    public void TriggerSelection() { ObjectPicker.TriggerSelection(this, go => (selectedLocalHash, referenceGO) = (ObjectPicker.Hash(go), go)); }

    /// <summary>
    /// Takes the object's current pose as the target.
    /// </summary>
    public override void FillCurrentTransform()
    {
        if (!GetInputGO())
        {
            return;
        }
        targetPosition = cachedGO.transform.localPosition;
        targetRotation = cachedGO.transform.localEulerAngles;
        // TargetPose resolves the reference object.
        TargetPose(out _, out _);
        if (useObjectPositioning && referenceGO)
        {
            localpos = referenceGO.transform.InverseTransformPoint(cachedGO.transform.position);
            localrot = (Quaternion.Inverse(referenceGO.transform.rotation) * cachedGO.transform.rotation).eulerAngles;
        }
        RefreshTargetDisplay();
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("tolerance", tolerance);
        info.AddValue("taktTime", taktTime);
        info.AddValue("useObjectPositioning", useObjectPositioning);
        info.AddValue("localpos", localpos);
        info.AddValue("localrot", localrot);
        info.AddValue("upoffset", upoffset);
        info.AddValue("fwdoffset", fwdoffset);
        info.AddValue("oneHanded", oneHanded);
        info.AddValue("selectedLocalHash", selectedLocalHash);
    }

    public PositionAction()
    {
    }

    public PositionAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        tolerance = info.GetSingle("tolerance");
        taktTime = info.GetSingle("taktTime");
        useObjectPositioning = info.GetBoolean("useObjectPositioning");
        localpos = (Vector3)info.GetValue("localpos", typeof(Vector3));
        localrot = (Vector3)info.GetValue("localrot", typeof(Vector3));
        upoffset = info.GetSingle("upoffset");
        fwdoffset = info.GetSingle("fwdoffset");
        oneHanded = info.GetBoolean("oneHanded");
        selectedLocalHash = info.GetString("selectedLocalHash");
    }
}
