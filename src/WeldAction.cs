/*
 * Attaches several connected objects to one object when triggered, and can undo it. Triggered
 * ignores the first input, waits for the end of the frame, then Reparent collects source objects
 * from incoming connections. It keeps the first as parent and reparents the rest, recording each
 * one's parent, world position and rotation. RestoreWeld replays those records and clears the
 * state. The welded flag blocks a second Reparent until RestoreWeld runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using NaughtyAttributes;
using UnityEngine;

public class WeldAction : ActionObject, ISerializable {
    /// <summary>
    /// The first collected object, used as parent; GetGameObject returns it once set.
    /// </summary>
    private GameObject weldedGO;

    /// <summary>
    /// Lists filled together per reparented object and cleared by RestoreWeld.
    /// </summary>
    private List<Transform> originalParents = new List<Transform>();
    private List<Vector3> originalPositions = new List<Vector3>();
    private List<Vector3> originalRotations = new List<Vector3>();
    /// <summary>
    /// Object list from the last lookup; RestoreWeld reads it and then sets it back to null.
    /// </summary>
    private GameObject[] cachedList;
    private bool welded = false;

    public override void Triggered(string id) {
        // Triggers on the first input key are ignored; only other inputs start the weld.
        if (id == GetInput())
            return;

        base.Triggered(id);
        // Reparenting waits for the end of the frame, and the output fires only after it.
        StartCoroutine(LateReparent());
    }

    public override void Start() {
        base.Start();
        originalParents = new List<Transform>();
        originalPositions = new List<Vector3>();
        originalRotations = new List<Vector3>();

        // Looks up objects only when nothing is cached, so an existing list is kept.
        if (cachedList == null)
            cachedList = GetInputGOs();
    }

    IEnumerator LateReparent() {
        yield return new WaitForEndOfFrame();

        Reparent();
        TriggerOutput(outPuts[0].name);
    }

    internal void Reparent() {
        // 1, get in connections
        var list = GetInputGOs();
        // The cache is replaced even when the welded check below returns early.
        cachedList = list;

        // 2, first get, others parent to it

        if (welded) {
            // A second Reparent before RestoreWeld is logged and does nothing more.
            Debug.LogError("Weld ERROR: double parenting!");
            return;
        }

        // Needs at least two objects; with one or none nothing moves, yet welded is still set.
        if (list != null && list.Length > 1) {
            var parent = list[0].transform;
            weldedGO = list[0];
            for (var i = 1; i < list.Length; i++) {
                // 2.0, exceptions
                if (list[i] == null)
                    continue;

                // 2.1, remember original values
                
                originalParents.Add(list[i].transform.parent);
                // World position and Euler angles are stored, matching the world-space restore in
                // RestoreWeld.
                originalPositions.Add(list[i].transform.position);
                originalRotations.Add(list[i].transform.eulerAngles);

                // 2.2, reparent
                list[i].transform.SetParent(parent, true);
            }
        }
        // 3, reset status
        welded = true;
    }

    public void RestoreWeld() {
        // With no cached list nothing happens, so a second call after a restore does nothing.
        if (cachedList != null) {
            for (var i = 1; i < cachedList.Length; i++) {
                // 2.0, exceptions
                if (cachedList[i] == null)
                    continue;

                // 2.1, restore original values

                cachedList[i].transform.SetParent(originalParents[i - 1], true);
                // Position and rotation are set in world space after reparenting, undoing any
                // movement made while welded.
                cachedList[i].transform.position = originalPositions[i - 1];
                cachedList[i].transform.eulerAngles = originalRotations[i - 1];
            }

            // 3, reset values
            originalParents.Clear();
            originalPositions.Clear();
            originalRotations.Clear();
            cachedList = null;
            welded = false;
        }
    }

    /// <summary>
    /// Button lets this run from the inspector; the method returns null if any lookup throws.
    /// </summary>
    [Button]
    [CanBeNull]
    GameObject[] GetInputGOs() {
        try {
            var connectionIds = Controller.Instance.GetConnectionsToObject(name);
            var goList = new List<GameObject>();

            foreach (var id in connectionIds) {
                // Connections ending at the second input are skipped, so only those on other
                // inputs are gathered.
                var c = Controller.Instance.GetConnectionById(id);

                // Get only not fittingActions connections
                if (c.toId == inPuts[1].name)
                    continue;

                // A source may be a GameObjectAction, another WeldAction or a ToolAction; any
                // other type adds nothing and is logged as UNKNOWN.
                var o = Controller.Instance.GetActionByInOut(c.fromId);
                var name = "UNKNOWN";

                if (o is GameObjectAction goAction) {
                    goList.Add(goAction.GetGameObject());
                    name = goAction.GetGameObject().name;
                }

                if (o is WeldAction wAction) {
                    // This action is skipped so it is not added to its own list.
                    if (wAction == this)
                        continue;

                    goList.Add(wAction.GetGameObject());
                    name = wAction.GetGameObject().name;
                }

                if (o is ToolAction tAction) {
                    goList.Add(tAction.GetGameObject());
                    name = tAction.GetGameObject().name;
                }

                Debug.Log("Weld requested: \"" + id + "\" (" + name + ")");
            }
            
            return goList.ToArray();
        }
        catch (Exception e) {
            return null;
        }
    }

    [CanBeNull]
    public string GetInput() {
        try {
            // The first key in inIDs counts as this action's input; an empty dictionary gives
            // null.
            return inIDs.Keys.ToList()[0];
        }
        catch (Exception e) {
            return null;
        }
    }

    #region Serializable

    /// <summary>
    /// No extra fields are restored, so the weld state starts empty.
    /// </summary>
    public WeldAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [CanBeNull]
    public GameObject GetGameObject() {
        // Before welding, falls back to the first input object, or null when the lookup failed.
        if (!weldedGO)
            return GetInputGOs()?[0];

        return weldedGO;
    }
    #endregion
}
