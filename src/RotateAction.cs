using System;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Step done when the object with selectedHash has been turned rotateAmount degrees, in either
/// direction, about its own axis selectedAxis (0 x, 1 y, 2 z). The tool for it (selectedToolHash)
/// and the pose where it is used (targetPosition/targetRotation) are kept with the step and shown.
/// </summary>
[Serializable]
public class RotateAction : TargetPoseAction
{
    public int selectedAxis;
    public string selectedHash = "";
    public string selectedToolHash = "";
    public float rotateAmount = 90f;

    GameObject selectedGO;
    Quaternion lastRotation;
    float turned;

    public override void Triggered(string id)
    {
        base.Triggered(id);
        turned = 0;
        if (!selectedGO)
        {
            selectedGO = HashingManager.instance.GetGOFromHash(selectedHash);
        }
        if (selectedGO)
        {
            lastRotation = selectedGO.transform.localRotation;
        }
    }

    new void Update()
    {
        base.Update();
        if (!actionStarted || !selectedGO)
        {
            return;
        }

        // The frame's turn about the axis, measured in the object's own space.
        Quaternion delta = Quaternion.Inverse(lastRotation) * selectedGO.transform.localRotation;
        lastRotation = selectedGO.transform.localRotation;
        delta.ToAngleAxis(out float angle, out Vector3 axis);
        if (angle > 180f)
        {
            angle -= 360f;
        }
        turned += angle * axis[selectedAxis];
        if (angle != 0)
        {
            actionRecognized = true;
            timeInUse += Time.deltaTime;
        }
        if (Mathf.Abs(turned) >= rotateAmount)
        {
            TriggerOutput(outPuts[0].name);
        }
    }

    public void OnAxisChanged(int value) { selectedAxis = value; }

    public void SetRotateAmount(string value) { rotateAmount = value.StoF(); }

    public void TriggerSelection() { ObjectPicker.TriggerSelection(this, go => (selectedHash, selectedGO) = (ObjectPicker.Hash(go), go)); }

    public void SelectTool() { ObjectPicker.SelectTool(go => selectedToolHash = ObjectPicker.Hash(go)); }

    /// <summary>
    /// Takes the tool's current pose, in the object's space, as the target.
    /// </summary>
    public override void FillCurrentTransform()
    {
        GameObject tool = HashingManager.instance.GetGOFromHash(selectedToolHash);
        GameObject go = HashingManager.instance.GetGOFromHash(selectedHash);
        if (tool)
        {
            TakePose(tool, go ? go.transform : null);
        }
    }

    public override void RefreshTargetDisplay()
    {
        if (targetText)
        {
            targetText.text = "XYZ"[selectedAxis] + " " + rotateAmount.ToString("F0") + "\n" + targetPosition.ToString("F3") + "\n" + targetRotation.ToString("F1");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("taktTime", taktTime);
        info.AddValue("selectedAxis", selectedAxis);
        info.AddValue("selectedHash", selectedHash);
        info.AddValue("selectedToolHash", selectedToolHash);
        info.AddValue("rotateAmount", rotateAmount);
    }

    public RotateAction()
    {
    }

    public RotateAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        taktTime = info.GetSingle("taktTime");
        selectedAxis = info.GetInt32("selectedAxis");
        selectedHash = info.GetString("selectedHash");
        selectedToolHash = info.GetString("selectedToolHash");
        rotateAmount = info.GetSingle("rotateAmount");
    }
}
