using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step done when the tool (toolIndex in the tool list, or the scene object with customToolHash)
/// reaches the target pose on the work object (selectedHash): targetPosition/targetRotation in the
/// work object's space, within positionTolerance metres and angleTolerance degrees.
/// </summary>
[Serializable]
public class ToolAction : TargetPoseAction
{
    public int toolIndex;
    public string customToolHash = "";
    public string selectedHash = "";
    public Dropdown drop;
    public float positionTolerance = 0.05f;
    public float angleTolerance = 20f;

    GameObject selectedGO;

    protected new void Update()
    {
        base.Update();
        if (!actionStarted)
        {
            return;
        }
        GameObject tool = GetToolObject();
        if (tool && isInFieldOfView(tool))
        {
            actionRecognized = true;
        }
        ToolUpdate(tool && ToolInPose(tool.transform));
    }

    /// <summary>
    /// Called each frame while the step runs, with whether the tool is in the target pose.
    /// </summary>
    protected virtual void ToolUpdate(bool inPose)
    {
        if (inPose)
        {
            TriggerOutput(outPuts[0].name);
        }
    }

    bool ToolInPose(Transform tool)
    {
        Transform frame = GetGameObject() ? selectedGO.transform : null;
        Vector3 position = frame ? frame.TransformPoint(targetPosition) : targetPosition;
        Quaternion rotation = frame ? frame.rotation * Quaternion.Euler(targetRotation) : Quaternion.Euler(targetRotation);
        return Vector3.Distance(tool.position, position) <= positionTolerance && Quaternion.Angle(tool.rotation, rotation) <= angleTolerance;
    }

    /// <summary>
    /// The work object.
    /// </summary>
    public GameObject GetGameObject()
    {
        if (!selectedGO)
        {
            selectedGO = HashingManager.instance.GetGOFromHash(selectedHash);
        }
        return selectedGO;
    }

    public GameObject GetToolObject()
    {
        if (!string.IsNullOrEmpty(customToolHash))
        {
            return ToolPositioner.instance.GetGenericTool(customToolHash);
        }
        return toolIndex >= 0 && toolIndex < ToolPositioner.instance.tools.Length ? ToolPositioner.instance.tools[toolIndex] : null;
    }

    public void OnToolChanged(int value) { (toolIndex, customToolHash) = (value, ""); }

    public void SelectTool() { ObjectPicker.SelectTool(go => customToolHash = ObjectPicker.Hash(go)); }

    public void TriggerSelection() { ObjectPicker.TriggerSelection(this, go => StartCoroutine(SetGameObjectJob(ObjectPicker.Hash(go)))); }

    /// <summary>
    /// Takes the tool's current pose, in the work object's space, as the target.
    /// </summary>
    public override void FillCurrentTransform()
    {
        GameObject tool = GetToolObject();
        if (tool)
        {
            TakePose(tool, GetGameObject() ? selectedGO.transform : null);
        }
    }

    public IEnumerator SetGameObjectJob(string hash)
    {
        selectedHash = hash;
        selectedGO = null;
        yield return new WaitForEndOfFrame();
        while (LoadingManager.instance.isLoading)
        {
            yield return new WaitForEndOfFrame();
        }
        GetGameObject();
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("toolIndex", toolIndex);
        info.AddValue("customToolHash", customToolHash);
        info.AddValue("selectedHash", selectedHash);
        info.AddValue("taktTime", taktTime);
    }

    public ToolAction()
    {
    }

    public ToolAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        toolIndex = info.GetInt32("toolIndex");
        customToolHash = info.GetString("customToolHash");
        selectedHash = info.GetString("selectedHash");
        taktTime = info.GetSingle("taktTime");
    }
}
