/*
 * A flow step that turns one scene object on or off. When triggered, it resolves the object from
 * selectedHash, records the object's active state on the first change, applies Show and fires its
 * first output. Picking an object in the editor goes through ObjectPicker into SetGameObjectJob,
 * which stores the new hash and resolves it once loading ends. Only selectedHash and Show are
 * serialized, under the keys that the serialization constructor reads back.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Shows (Show) or hides the object with selectedHash when the flow reaches it, then passes the
/// flow on. The object's state before the first change is kept, so the preview can put it back.
/// </summary>
[Serializable]
public class ShowHideAction : ActionObject
{
    public string selectedHash = "";
    public bool Show;

    GameObject selectedGO;
    bool hasOriginal;
    bool originalState;

    protected void Awake()
    {
        action = GetType().Name;
    }

    public override void Triggered(string id)
    {
        base.Triggered(id);
        SetActualState();
        // The output fires even when SetActualState found no object, so a missing object never
        // stalls the flow.
        TriggerOutput(outPuts[0].name);
    }

    public void TriggerSelection() { ObjectPicker.TriggerSelection(this, go => StartCoroutine(SetGameObjectJob(ObjectPicker.Hash(go)))); }

    public void OnShowChanged(bool value) { Show = value; }

    public void SetActualState()
    {
        GameObject go = GetGameObject();
        if (!go)
        {
            return;
        }
        // Only the first change is recorded, so restoring after several triggers (hidden at start,
        // then shown twice) hides the object again.
        if (!hasOriginal)
        {
            originalState = go.activeSelf;
            hasOriginal = true;
        }
        go.SetActive(Show);
    }

    public void RestoreOriginalState()
    {
        // GetGameObject also fills selectedGO, which the next line relies on.
        if (hasOriginal && GetGameObject())
        {
            selectedGO.SetActive(originalState);
        }
    }

    GameObject GetGameObject()
    {
        if (!selectedGO)
        {
            selectedGO = HashingManager.instance.GetGOFromHash(selectedHash);
        }
        return selectedGO;
    }

    public IEnumerator SetGameObjectJob(string hash)
    {
        selectedHash = hash;
        // Clearing the cache makes the next GetGameObject look up the new hash rather than keep
        // the old object.
        selectedGO = null;
        yield return new WaitForEndOfFrame();
        // The lookup waits until loading finishes, so an object still being loaded can be found.
        while (LoadingManager.instance.isLoading)
        {
            yield return new WaitForEndOfFrame();
        }
        GetGameObject();
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("selectedHash", selectedHash);
        info.AddValue("Show", Show);
    }

    public ShowHideAction()
    {
    }

    public ShowHideAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        selectedHash = info.GetString("selectedHash");
        Show = info.GetBoolean("Show");
    }
}
