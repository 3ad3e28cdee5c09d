using System;
using System.Collections;
using System.Runtime.Serialization;
using GILES;
using UnityEngine;

/// <summary>
/// Node bound to a scene object (by its hash) that it hands to the steps on its output. It keeps
/// the object's grip offsets for the course and puts them on the object's OffsetHolder when the
/// flow reaches it, then passes the flow on.
/// </summary>
[Serializable]
public class GameObjectAction : ActionObject
{
    public string selectedHash = "";
    public Vector3 Offset;
    public Vector3 Rotation;
    public Vector3 LeftOffset;
    public Vector3 LeftRotation;

    GameObject selectedGO;

    protected void Awake()
    {
        action = GetType().Name;
    }

    public override void Triggered(string id)
    {
        base.Triggered(id);
        OffsetHolder holder = GetGameObject() ? selectedGO.GetComponent<OffsetHolder>() : null;
        if (holder)
        {
            holder.Offset = Offset;
            holder.Rotation = Rotation;
            holder.LeftOffset = LeftOffset;
            holder.LeftRotation = LeftRotation;
        }
        TriggerOutput(outPuts[0].name);
    }

    /// <summary>
    /// The select button: binds the object picked in the scene, with the grip offsets set on its
    /// OffsetHolder.
    /// </summary>
    public void TriggerSelection()
    {
        ObjectPicker.TriggerSelection(this, go =>
        {
            StartCoroutine(SetGameObjectJob(ObjectPicker.Hash(go)));
            OffsetHolder holder = go.GetComponent<OffsetHolder>();
            if (holder)
            {
                (Offset, Rotation, LeftOffset, LeftRotation) = (holder.Offset, holder.Rotation, holder.LeftOffset, holder.LeftRotation);
            }
        });
    }

    public GameObject GetGameObject()
    {
        if (!selectedGO)
        {
            selectedGO = HashingManager.instance.GetGOFromHash(selectedHash);
        }
        return selectedGO;
    }

    /// <summary>
    /// Binds the object with this hash once loading has finished, since objects still loading
    /// cannot be found by hash.
    /// </summary>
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

    /// <summary>
    /// The node on the other end of the first output's first link, or null when it has none.
    /// </summary>
    public GameObject GetOutputAction()
    {
        string output = outPuts[0].name;
        if (!Controller.Instance.HasConnectionByEndpoint(output))
        {
            return null;
        }
        return Controller.Instance.GetActionByInOut(Controller.Instance.GetConnectionByEndPointId(output).toId).gameObject;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("selectedHash", selectedHash);
        info.AddValue("Offset", Offset);
        info.AddValue("Rotation", Rotation);
        info.AddValue("LeftOffset", LeftOffset);
        info.AddValue("LeftRotation", LeftRotation);
    }

    public GameObjectAction()
    {
    }

    public GameObjectAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        selectedHash = info.GetString("selectedHash");
        Offset = (Vector3)info.GetValue("Offset", typeof(Vector3));
        Rotation = (Vector3)info.GetValue("Rotation", typeof(Vector3));
        LeftOffset = (Vector3)info.GetValue("LeftOffset", typeof(Vector3));
        LeftRotation = (Vector3)info.GetValue("LeftRotation", typeof(Vector3));
    }
}
