/*
 * Keeps a node graph of action nodes and the connections between their endpoints, stored in two
 * dictionaries keyed by node name and by connection ID. New nodes come from prefabs, and
 * connections are made by calling StartConnection and then EndConnection, which share the pending
 * source through currentOutput. LoadControllerFromJSON rebuilds a whole graph from a deserialized
 * Controller in three steps: it recreates each node, pairs the saved endpoint IDs with the new
 * endpoint names, then replays every saved connection. ClickedOn walks backwards through the
 * connections from a clicked node, resets every positioning node and reapplies the chain, so the
 * scene shows the state reached at that node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using GILES;
using GILES.Interface;
using NaughtyAttributes;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Only connections and actions are written by GetObjectData and read back by the deserialization
/// constructor, so every other field keeps its default in a deserialized instance.
/// </summary>
[Serializable]
public class Controller : MonoBehaviour, ISerializable
{
    public void GetObjectData(SerializationInfo info,
        StreamingContext context)
    {
        // These key names must match the ones the deserialization constructor reads, or loading
        // fails to find the values.
        info.AddValue("connections", connections);
        info.AddValue("actions", actions, typeof(ActionObject));
    }

    /// <summary>
    /// Parent of every node instance, and its RectTransform is the space used to place new nodes at
    /// the screen centre or at the right-click point.
    /// </summary>
    public GameObject UIParent;
    /// <summary>
    /// Template used only by the parameterless AddAction.
    /// </summary>
    public GameObject prefab;

    /// <summary>
    /// Set in Awake, so it points at the Controller that woke most recently.
    /// </summary>
    public static Controller Instance { get; private set; }

    /// <summary>
    /// OnStageManagerToggle spawns entry 0 as the start node, AddAction(int) indexes this list by
    /// add-node menu entry, and loading matches saved nodes to entries by the exact runtime type of
    /// their ActionObject.
    /// </summary>
    [ReorderableList]
    public List<GameObject> actionPrefabs;

    public bool onlyOneStartAction = true;
    /// <summary>
    /// True while LoadControllerFromJSON runs, and it lets AddAction create a start node that has a
    /// saved ID and skip the per-node language reload.
    /// </summary>
    [HideInInspector]
    public bool isLoading;

    /// <summary>
    /// Action ID of the node whose output began the pending connection; StartConnection sets it and
    /// EndConnection reads it to check input types, so the two must be called in that order.
    /// </summary>
    private string currentOutput = "";
    /// <summary>
    /// Keyed by connection ID, and each value holds the output endpoint name in fromId and the
    /// input endpoint name in toId. Several lookups take the first or last match in enumeration
    /// order, which is why AddConnection can rebuild the dictionary with a new entry placed first.
    /// </summary>
    private Dictionary<string, Connection> connections;
    /// <summary>
    /// Keyed by the node GameObject's name, which is a new GUID or the ID restored from saved data.
    /// </summary>
    internal Dictionary<string, ActionObject> actions;
    public delegate void TriggerHandler(string id);

    /// <summary>
    /// Trigger raises this once per outgoing connection, passing the input endpoint ID at the far
    /// end.
    /// </summary>
    public event TriggerHandler OnTrigger;

    public GraphicRaycaster m_Raycaster;
    private PointerEventData m_PointerEventData;
    public EventSystem m_EventSystem;

    /// <summary>
    /// For JSON deserialization only, do not use.
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public Controller(SerializationInfo info, StreamingContext context)
    {
        // Fills the two dictionaries from saved data for LoadControllerFromJSON to read, then
        // clears stray root objects from the scene straight away.
        connections = (Dictionary<string, Connection>)info.GetValue("connections", typeof(Dictionary<string, Connection>));
        actions = (Dictionary<string, ActionObject>)info.GetValue("actions", typeof(Dictionary<string, ActionObject>));
        CleanupV2();
    }

    public void LoadJson(Controller controller)
    {
        try {
            // The rebuild starts only when the saved graph has at least one node; a null
            // controller or dictionary throws here and the empty catch swallows it, so nothing is
            // loaded.
            if (controller.actions.Count != 0) {
                StartCoroutine(LoadControllerFromJSON(controller));
            }
        } catch (Exception) {
        }
    }


    public IEnumerator LoadControllerFromJSON(Controller controller)
    {
        // The loading window opens only if one isn't already showing, and its timeout is raised by
        // 15.0 so the rebuild has longer to finish.
        if (!pb_MonoBehaviourSingleton<LoadingManager>.instance.isLoading) {
            pb_MonoBehaviourSingleton<LoadingManager>.instance.SetLoading();
            pb_MonoBehaviourSingleton<LoadingManager>.instance.ShowWindow();
            pb_MonoBehaviourSingleton<LoadingManager>.instance.timeout += 15.0f;
        }

        // Stays true until the end of this coroutine; the language reload for all nodes runs once
        // near the end instead of once per node.
        isLoading = true;

        // Maps each saved node key to the key of the node just created for it, read as the last
        // entry of actions; AddAction names the new node after the saved key.
        var translationTable = new Dictionary<string, string>();
        // Maps each saved endpoint ID, a key of the saved node's inIDs or outIDs, to the name of
        // the new endpoint GameObject at the same position.
        var translationTableInOutputs = new Dictionary<string, string>();

        foreach (var actionKv in controller.actions) {
            foreach (var prefab in actionPrefabs) {
                // A saved node matches a prefab only when both have exactly the same runtime type,
                // so a subclass never matches its base type's prefab.
                if (prefab && prefab.GetComponent<ActionObject>() != null && actionKv.Value.GetType() == prefab.GetComponent<ActionObject>().GetType()) {
                    // The saved ID is reused as the new object's name, so the leftover object of
                    // the saved data is looked up under its "abortion" root.
                    AddAction(prefab, actionKv.Key);
                    var actNew = actions.Last().Value;
                    var actionGameObject = GameObject.Find("abortion/" + actionKv.Key);
                    // Is null when the leftover object found under that path has no ActionObject,
                    // which decides how the object is destroyed at the end of this pass.
                    var actSceneObject = actionGameObject.GetComponent<ActionObject>();
                    // The new node takes the position of the leftover object rather than the
                    // default placement AddAction gave it.
                    actNew.transform.localPosition = actionGameObject.transform.localPosition;
                    actNew.comment = actionKv.Value.comment;
                    actNew.minimized = actionKv.Value.minimized;
                    // ApplyComment and GetOriginalHeight run before the minimize coroutine is
                    // started.
                    actNew.ApplyComment();
                    actNew.GetOriginalHeight();
                    if (actNew.minimized) {
                        StartCoroutine(actNew.LateMinimize());
                    }

                    // A WaiterAction gets an extra Start call here; the next line calls Start on
                    // every recreated node, waiters included.
                    if (actNew is WaiterAction nactWaiter) {
                        nactWaiter.Start();
                    }

                    // Start runs here, before the saved fields are copied and the endpoints are
                    // paired below.
                    actNew.Start();
                    translationTable.Add(actionKv.Key, actions.Last().Key);

                    if (actNew is WaiterAction actNewWaiter) {
                        // The saved input count is restored to the field and to its text box
                        // before InputEnded runs.
                        var savedCount = ((WaiterAction)actionKv.Value).savedInputCount;
                        actNewWaiter.savedInputCount = savedCount;
                        actNewWaiter.inputCount.text = savedCount.ToString();
                        actNewWaiter.InputEnded();
                        actNewWaiter.taktTime = ((WaiterAction)actionKv.Value).taktTime;
                        // inPuts is rebuilt from the values of inIDs after InputEnded, so the
                        // input pairing below walks the new inputs in inIDs order.
                        actNew.inPuts.Clear();
                        foreach (KeyValuePair<string, GameObject> value in actNew.inIDs) {
                            actNew.inPuts.Add(value.Value);
                        }

                        actNewWaiter.RefreshTargetDisplay();
                    }
                    // The offsets and rotations are copied at once, while the selected object is
                    // restored from its saved hash by a coroutine that may finish in a later
                    // frame.
                    if (actNew is GameObjectAction actNewGObject) {
                        actNewGObject.Offset = ((GameObjectAction)actionKv.Value).Offset;
                        actNewGObject.LeftOffset = ((GameObjectAction)actionKv.Value).LeftOffset;
                        actNewGObject.Rotation = ((GameObjectAction)actionKv.Value).Rotation;
                        actNewGObject.LeftRotation = ((GameObjectAction)actionKv.Value).LeftRotation;
                        StartCoroutine(actNewGObject.SetGameObjectJob(((GameObjectAction)actionKv.Value).selectedHash));
                    }
                    if (actNew is CheckAction actNewCheckAction) {
                        StartCoroutine(actNewCheckAction.SetGameObjectJob(((CheckAction)actionKv.Value).selectedHash));
                        actNewCheckAction.timeToWatch = ((CheckAction)actionKv.Value).timeToWatch;
                    }

                    // selectedHash is set directly as well as being handed to the coroutine, so
                    // the field holds the saved value even before the coroutine finishes.
                    if (actNew is ShowHideAction actNewSHAction) {
                        StartCoroutine(actNewSHAction.SetGameObjectJob(((ShowHideAction)actionKv.Value).selectedHash));
                        actNewSHAction.selectedHash = ((ShowHideAction)actionKv.Value).selectedHash;
                        actNewSHAction.Show = ((ShowHideAction)actionKv.Value).Show;
                    }
                    // RefreshTargetDisplay comes after every field is copied, so the display shows
                    // the restored values.
                    if (actNew is PositionAction actNewPAction) {
                        actNewPAction.targetPosition = ((PositionAction)actionKv.Value).targetPosition;
                        actNewPAction.targetRotation = ((PositionAction)actionKv.Value).targetRotation;
                        actNewPAction.tolerance = ((PositionAction)actionKv.Value).tolerance;
                        actNewPAction.taktTime = ((PositionAction)actionKv.Value).taktTime;
                        actNewPAction.useObjectPositioning = ((PositionAction)actionKv.Value).useObjectPositioning;
                        actNewPAction.localpos = ((PositionAction)actionKv.Value).localpos;
                        actNewPAction.localrot = ((PositionAction)actionKv.Value).localrot;
                        actNewPAction.upoffset = ((PositionAction)actionKv.Value).upoffset;
                        actNewPAction.fwdoffset = ((PositionAction)actionKv.Value).fwdoffset;
                        actNewPAction.oneHanded = ((PositionAction)actionKv.Value).oneHanded;
                        actNewPAction.selectedLocalHash = ((PositionAction)actionKv.Value).selectedLocalHash;
                        actNewPAction.RefreshTargetDisplay();
                    }
                    // Copies target, tolerance and times, then refreshes the target display from
                    // them.
                    if (actNew is HoldPositionAction actNewHPAction) {
                        actNewHPAction.targetPosition = ((HoldPositionAction)actionKv.Value).targetPosition;
                        actNewHPAction.targetRotation = ((HoldPositionAction)actionKv.Value).targetRotation;
                        actNewHPAction.tolerance = ((HoldPositionAction)actionKv.Value).tolerance;
                        actNewHPAction.taktTime = ((HoldPositionAction)actionKv.Value).taktTime;
                        actNewHPAction.holdTime = ((HoldPositionAction)actionKv.Value).holdTime;
                        actNewHPAction.RefreshTargetDisplay();
                    }
                    // SetValueWithoutNotify moves the dropdown to the saved tool index without
                    // firing its change handler, so toolIndex and customToolHash aren't
                    // overwritten by it.
                    if (actNew is HoldToolAction actNewHTAction) {
                        actNewHTAction.targetPosition = ((HoldToolAction)actionKv.Value).targetPosition;
                        actNewHTAction.targetRotation = ((HoldToolAction)actionKv.Value).targetRotation;
                        actNewHTAction.toolIndex = ((HoldToolAction)actionKv.Value).toolIndex;
                        actNewHTAction.torqueNm = ((HoldToolAction)actionKv.Value).torqueNm;
                        actNewHTAction.customToolHash = ((HoldToolAction)actionKv.Value).customToolHash;
                        actNewHTAction.holdTime = ((HoldToolAction)actionKv.Value).holdTime;
                        actNewHTAction.taktTime = ((HoldToolAction)actionKv.Value).taktTime;
                        actNewHTAction.drop.SetValueWithoutNotify(((HoldToolAction)actionKv.Value).toolIndex);

                        StartCoroutine(actNewHTAction.SetGameObjectJob(((HoldToolAction)actionKv.Value).selectedHash));
                        actNewHTAction.RefreshTargetDisplay();
                    }
                    // Handled like HoldToolAction but without a hold time; the dropdown is set
                    // silently for the same reason.
                    if (actNew is ToolAction actNewTAction) {
                        actNewTAction.targetPosition = ((ToolAction)actionKv.Value).targetPosition;
                        actNewTAction.targetRotation = ((ToolAction)actionKv.Value).targetRotation;
                        actNewTAction.toolIndex = ((ToolAction)actionKv.Value).toolIndex;
                        actNewTAction.taktTime = ((ToolAction)actionKv.Value).taktTime;
                        actNewTAction.customToolHash = ((ToolAction)actionKv.Value).customToolHash;
                        actNewTAction.drop.SetValueWithoutNotify(((ToolAction)actionKv.Value).toolIndex);

                        StartCoroutine(actNewTAction.SetGameObjectJob(((ToolAction)actionKv.Value).selectedHash));
                        actNewTAction.RefreshTargetDisplay();
                    }
                    // Copies the move target, the duration and the hand-move flag, then refreshes
                    // the display.
                    if (actNew is MoveAction actNewMAction) {
                        actNewMAction.targetPosition = ((MoveAction)actionKv.Value).targetPosition;
                        actNewMAction.targetRotation = ((MoveAction)actionKv.Value).targetRotation;
                        actNewMAction.timeToMove = ((MoveAction)actionKv.Value).timeToMove;
                        actNewMAction.HandMove = ((MoveAction)actionKv.Value).HandMove;
                        actNewMAction.RefreshTargetDisplay();
                    }
                    // Copies the child lists and flags, then SetTheChildren and MoveTheChildren
                    // run once every field is in place.
                    if (actNew is CollectorAction actNewCAction) {
                        actNewCAction.ActionChildCount = ((CollectorAction)actionKv.Value).ActionChildCount;
                        actNewCAction.ActionChildrenList = ((CollectorAction)actionKv.Value).ActionChildrenList;
                        actNewCAction.GameObjectChildrenList = ((CollectorAction)actionKv.Value).GameObjectChildrenList;
                        actNewCAction.ActionChildCount = ((CollectorAction)actionKv.Value).ActionChildCount;
                        actNewCAction.isSmall = ((CollectorAction)actionKv.Value).isSmall;
                        actNewCAction.inOrder = ((CollectorAction)actionKv.Value).inOrder;
                        actNewCAction.Welding = ((CollectorAction)actionKv.Value).Welding;
                        actNewCAction.OriginalSize = ((CollectorAction)actionKv.Value).OriginalSize;
                        actNewCAction.SetTheChildren();
                        actNewCAction.MoveTheChildren();
                    }
                    // The trigger volume is placed from the saved transform values before the
                    // followed object is restored by the coroutine.
                    if (actNew is TriggerAction actNewTrigAction) {
                        actNewTrigAction.triggerPosition = ((TriggerAction)actionKv.Value).triggerPosition;
                        actNewTrigAction.triggerRotation = ((TriggerAction)actionKv.Value).triggerRotation;
                        actNewTrigAction.triggerScale = ((TriggerAction)actionKv.Value).triggerScale;
                        actNewTrigAction.showVisuals = ((TriggerAction)actionKv.Value).showVisuals;
                        actNewTrigAction.triggerOnce = ((TriggerAction)actionKv.Value).triggerOnce;
                        actNewTrigAction.bFollowGo = ((TriggerAction)actionKv.Value).bFollowGo;
                        actNewTrigAction.SetTriggerTransformNow();
                        StartCoroutine(actNewTrigAction.SetGameObjectJob(((TriggerAction)actionKv.Value).selectedHash));
                    }
                    // Copies the rotation target, axis, amount and selections, then refreshes the
                    // display.
                    if (actNew is RotateAction actNewRotAction) {
                        actNewRotAction.targetPosition = ((RotateAction)actionKv.Value).targetPosition;
                        actNewRotAction.targetRotation = ((RotateAction)actionKv.Value).targetRotation;
                        actNewRotAction.taktTime = ((RotateAction)actionKv.Value).taktTime;
                        actNewRotAction.selectedAxis = ((RotateAction)actionKv.Value).selectedAxis;
                        actNewRotAction.selectedHash = ((RotateAction)actionKv.Value).selectedHash;
                        actNewRotAction.selectedToolHash = ((RotateAction)actionKv.Value).selectedToolHash;
                        actNewRotAction.rotateAmount = ((RotateAction)actionKv.Value).rotateAmount;
                        actNewRotAction.RefreshTargetDisplay();


                    }
                    // The dropdown shows the saved LED index without firing its change handler.
                    if (actNew is LedAction actNewLedAction) {
                        actNewLedAction.ledIndex = ((LedAction)actionKv.Value).ledIndex;
                        actNewLedAction.drop.SetValueWithoutNotify(((LedAction)actionKv.Value).ledIndex);
                    }

                    if (actNew is SoundAction actNewSoundAction) {
                        actNewSoundAction.selectedSound = ((SoundAction)actionKv.Value).selectedSound;
                        actNewSoundAction.triggerNextOnSoundEnd = ((SoundAction)actionKv.Value).triggerNextOnSoundEnd;
                    }

                    if (actNew is QuizAction actNewQuizAction) {
                        actNewQuizAction.quizName = ((QuizAction)actionKv.Value).quizName;
                    }
                    // The saved object's Text field can be missing, and any exception from this
                    // copy is swallowed, so the new node keeps its default text.
                    if (actNew is CountdownAction actNewCoundownAction) {
                        actNewCoundownAction.countdown = ((CountdownAction)actionKv.Value).countdown;
                        try {
                            actNewCoundownAction.time.text = ((CountdownAction)actionKv.Value).time.text;
                        } catch (Exception) { }
                    }
                    if (actNew is RealToolAction actNewRealtoolAction) {
                        actNewRealtoolAction.targetPosition = ((RealToolAction)actionKv.Value).targetPosition;
                        actNewRealtoolAction.targetRotation = ((RealToolAction)actionKv.Value).targetRotation;
                        actNewRealtoolAction.selectedSerial = ((RealToolAction)actionKv.Value).selectedSerial;
                        actNewRealtoolAction.holdTime = ((RealToolAction)actionKv.Value).holdTime;
                        actNewRealtoolAction.taktTime = ((RealToolAction)actionKv.Value).taktTime;
                        actNewRealtoolAction.RefreshTargetDisplay();
                    }
                    if (actNew is BeltSetterAction actNewBeltAction) {
                        actNewBeltAction.beltSpeed = ((BeltSetterAction)actionKv.Value).beltSpeed;
                        actNewBeltAction.stopTime = ((BeltSetterAction)actionKv.Value).stopTime;
                        actNewBeltAction.stopInterval = ((BeltSetterAction)actionKv.Value).stopInterval;
                    }
                    // Restores the fail settings and shows the fail time as minutes and seconds.
                    if (actNew is FinishAction actNewFinishAction) {
                        actNewFinishAction.FailAfter = ((FinishAction)actionKv.Value).FailAfter;
                        actNewFinishAction.AlwaysFail = ((FinishAction)actionKv.Value).AlwaysFail;
                        var fFailTime = ((FinishAction)actionKv.Value).failTime;
                        actNewFinishAction.failTime = fFailTime;
                        try {
                            // Worked example: 125.5 gives FloorToInt(2.09) = 2, so "02", then
                            // 125.5 % 60 = 5.5, so "05.50", giving "02:05.50"; the Replace keeps a
                            // dot where the current culture writes a comma.
                            actNewFinishAction.inputTime.text = Mathf.FloorToInt(fFailTime / 60).ToString("D2")
                                                                + ":"
                                                                + (fFailTime % 60).ToString("00.00").Replace(',', '.');
                        } catch (Exception) {
                        }

                        try {
                            // Failures from a missing toggle or text box are swallowed, so the
                            // copied fields above stay set even when the UI isn't there.
                            actNewFinishAction.alwaysFailToggle.isOn = ((FinishAction)actionKv.Value).AlwaysFail;
                        } catch (Exception) {
                        }
                    }

                    // The i-th new input is paired with the i-th saved inIDs key. With saved keys
                    // [a, b] and new inputs [X, Y, Z], a maps to X and b to Y, while Z throws at
                    // ElementAt(2) and is skipped. When Add throws, for a duplicate key or a
                    // missing element, the index is not advanced.
                    var currentInput = 0;
                    if (actNew.inPuts != null) {
                        foreach (var input in actNew.inPuts) {
                            try {
                                translationTableInOutputs.Add(actionKv.Value.inIDs.ElementAt(currentInput).Key, input.name);
                                currentInput++;
                            }
                            catch (Exception) {
                            }
                        }
                    }

                    // Outputs are paired the same way, and only when the saved node has at least
                    // one output ID.
                    currentInput = 0;
                    if (actNew.outPuts != null) {
                        foreach (var output in actNew.outPuts) {
                            if (actionKv.Value.outIDs != null && actionKv.Value.outIDs.Count != 0) {
                                try {
                                    translationTableInOutputs.Add(actionKv.Value.outIDs.ElementAt(currentInput).Key, output.name);
                                    currentInput++;
                                }
                                catch (Exception) {
                                }
                            }
                        }
                    }

                    // A leftover object without an ActionObject is destroyed whole; for one with a
                    // component, only the component is destroyed here, and the object goes when
                    // CleanupV2 destroys the "abortion" root it hangs under.
                    if (actionGameObject && !actSceneObject) {
                        Destroy(actionGameObject);
                    }
                    if (actSceneObject) {
                        Destroy(actSceneObject);
                    }
                }
            }
        }

        //Connect based on ID.
        CleanupV2();

        // The four lists run in parallel, one entry per connection. startEndpoints and endEndpoints
        // hold endpoint names, and startActionIds and endActionIds hold action IDs.
        var startEndpoints = new List<string>();
        // See the comment above on the four parallel lists.
        var startActionIds = new List<string>();
        var endEndpoints = new List<string>();
        var endActionIds = new List<string>();

        // For each saved connection, the saved node owning each endpoint is found among both its
        // outputs and inputs, and its key is translated. A missing node, key or endpoint throws
        // and is swallowed, so that connection is not replayed.
        foreach (var outerConn in controller.connections) {
            try {
                var conn = outerConn.Value;
                var startActionId = translationTable[controller.actions.First(x => x.Value.GetOutputs().Any(y => y.Equals(conn.fromId)) || x.Value.GetInputs().Any(y => y.Equals(conn.fromId))).Key];
                var endActionId = translationTable[controller.actions.First(x => x.Value.GetOutputs().Any(y => y.Equals(conn.toId)) || x.Value.GetInputs().Any(y => y.Equals(conn.toId))).Key];

                startEndpoints.Add(translationTableInOutputs[conn.fromId]);
                startActionIds.Add(startActionId);
                endEndpoints.Add(translationTableInOutputs[conn.toId]);
                endActionIds.Add(endActionId);
            }
            catch (Exception) {
            }
        }
        // Waits one frame before the connections are replayed, so the coroutines started above get
        // a chance to run first.
        yield return null;

        // The loading window is opened again if it closed during that frame.
        if (!pb_MonoBehaviourSingleton<LoadingManager>.instance.isLoading) {
            pb_MonoBehaviourSingleton<LoadingManager>.instance.SetLoading();
            pb_MonoBehaviourSingleton<LoadingManager>.instance.ShowWindow();
            pb_MonoBehaviourSingleton<LoadingManager>.instance.timeout += 15.0f;
        }

        CleanupV2();

        // Each saved connection is replayed through the same calls a user's drag makes, with one
        // frame between start and end. EndConnection still checks the accepted input types and
        // reads the live Left Alt key, so a connection the target refuses is dropped here too.
        for (var i = 0; i < startEndpoints.Count; i++) {
            StartConnection(startEndpoints[i], startActionIds[i]);
            yield return null;
            EndConnection(endEndpoints[i], endActionIds[i]);
        }

        //Cleanup unused inputs
        foreach (var endpointKv in translationTableInOutputs) {
            // Any object still named after a saved endpoint ID is removed. DestroyImmediate is
            // needed because Destroy only takes effect after the current frame, so Find would keep
            // returning the same object and the loop would never end.
            var inputGo = GameObject.Find(endpointKv.Key);
            while (inputGo != null) {
                DestroyImmediate(GameObject.Find(endpointKv.Key));
                inputGo = GameObject.Find(endpointKv.Key);
            }
        }

        // The deserialized source is destroyed once all of its data has been copied over.
        Destroy(controller);

        //Reset last clicked object.
        var startObj = FindObjectOfType<StartAction>();
        if (startObj) {
            lastClickedOn = startObj.name;
        }

        // Lines are redrawn for the replayed connections before the loading flag is cleared.
        LineDrawer.Instance.UpdateLines();
        isLoading = false;

        pb_MonoBehaviourSingleton<pb_Hierarchy>.instance.RebuildInspector();
        pb_MonoBehaviourSingleton<LoadingManager>.instance.HideWindow(false);

        // One language reload for all nodes replaces the per-node reloads that AddAction skipped
        // while loading.
        Localization_SOURCE.Instance.ReloadLanguage(null);

        // After one more frame the cleanup runs a final time on whatever is left at the scene
        // root.
        yield return null;

        CleanupV2();
    }

    /// <summary>
    /// Only root objects of the active scene are checked, and the names are tidied before being
    /// tested. Destroy takes effect after the current frame, so the matched objects still exist
    /// until then.
    /// </summary>
    private static void CleanupV2()
    {
        //Cleanup GameObjects with invalid names
        var uuidRegex =
            @"^[{]?[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}[}]?$";
        // Matches any name ending in a dot followed by exactly three characters: "model.fbx"
        // matches, but "texture.jpeg" doesn't.
        var fileRegex = @"^.*\....$";

        var scene = SceneManager.GetActiveScene();
        var gosToBeDeleted = scene.GetRootGameObjects();
        foreach (var go in gosToBeDeleted) {
            // Every "(Clone)" is removed before the tests, so "model.fbx(Clone)" becomes
            // "model.fbx" and matches the file pattern.
            if (go.name.EndsWith("(Clone)")) {
                go.name = go.name.Replace("(Clone)", "");
            }

            if (Regex.IsMatch(go.name, uuidRegex)) {
                Destroy(go);
                continue;
            }

            // Only these exact names are removed by this test.
            if (go.name == "New Game Object" || go.name == "movingPart") {
                Destroy(go);
                continue;
            }

            if (Regex.IsMatch(go.name, fileRegex)) {
                Destroy(go);
            }
        }
        // Removing the "abortion" root also removes every leftover object still under it.
        Destroy(GameObject.Find("abortion"));
    }

    private void Awake()
    {
        Instance = this;
        // The live graph starts empty, while the deserialization constructor fills these
        // dictionaries from saved data instead.
        connections = new Dictionary<string, Connection>();
        actions = new Dictionary<string, ActionObject>();
    }

    public void OnStageManagerToggle()
    {
        if (!FindObjectOfType<StartAction>()) {
            //Just spawn a start action since once there are no actions left on the stage, loading a file will never happen, so no need to take special care
            AddAction(actionPrefabs[0]);
        }
    }

    public GameObject AddAction(GameObject obj, string id)
    {
        // Outside loading, a second start node is refused once a set-up one exists, and the method
        // returns null, so callers using the returned object must handle null.
        if (!isLoading && obj.GetComponent<StartAction>() != null && FindObjectOfType<StartAction>() && FindObjectOfType<StartAction>().setupOk) {
            return null;
        }

        var newObj = Instantiate(obj, UIParent.transform);
        // An empty ID gets a new GUID name. Any other ID becomes both the name and the dictionary
        // key, so a duplicate ID makes actions.Add throw after the object has already been
        // created.
        if (string.IsNullOrEmpty(id)) {
            newObj.name = Guid.NewGuid().ToString();
        }
        else {
            newObj.name = id;
        }

        // Update sets this flag on a right-click, so the node goes to the clicked world point; the
        // flag is cleared so the next node returns to centre placement.
        if (rightClickMenu)
        {
            newObj.transform.position = rightClickPos;
            rightClickMenu = false;

        }
        else
        {
            // The screen centre is converted into UIParent's local space with no camera. On a
            // 1920x1080 screen the point is (960, 540), and integer division rounds down an odd
            // width.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIParent.transform as RectTransform, new Vector2(Screen.width / 2, Screen.height / 2),
                null, out var localPoint);
            newObj.transform.localPosition = localPoint;
        }

        if (obj.GetComponent<StartAction>() != null) {
            // Marking the node as set up is what makes later calls refuse a second start node.
            newObj.GetComponent<StartAction>().setupOk = true;
        }

        actions.Add(newObj.name, newObj.GetComponent<ActionObject>());

        // The title bar and the buttons take the colours of SaveButton under "DoNOTDelete". Any
        // missing object throws and the empty catch swallows it, so the node keeps its prefab
        // colours.
        try {
            var SaveButton = GameObject.Find("DoNOTDelete").transform.Find("SaveButton");
            var title = newObj.transform.Find("Window Title Bar");
            if (title)
            {
                title.GetComponent<Image>().color = SaveButton.GetComponent<Image>().color;
                title.GetComponentInChildren<Text>().color = SaveButton.GetComponentInChildren<Text>().color;
            }
            foreach (var button in newObj.transform.GetComponentsInChildren<Button>())
            {
                // The Remove and Minimize buttons keep their own colours.
                if (button && button.name != "Remove" && button.name != "Minimize" && button.gameObject.GetComponent<Image>())
                {
                    button.gameObject.GetComponent<Image>().color = SaveButton.GetComponent<Image>().color;
                    if (button.gameObject.GetComponentInChildren<Text>())
                    {
                        button.gameObject.GetComponentInChildren<Text>().color = SaveButton.GetComponentInChildren<Text>().color;
                    }
                }
            }
        }
        catch (Exception)
            {
        }

        // While loading, the language reload is done once for all nodes at the end instead.
        if (!isLoading) {
            Localization_SOURCE.Instance.ReloadLanguage(newObj);
        }

        return newObj;
    }

    public void AddAction(GameObject obj)
    {
        // The empty ID makes the overload name the node with a new GUID.
        AddAction(obj, "");
    }

    /// <summary>
    /// Adds the node type picked in the add-node menu, whose entries follow actionPrefabs; the menu
    /// goes back to its first entry, so the same type can be picked again.
    /// </summary>
    public void AddAction(int index)
    {
        AddAction(actionPrefabs[index]);
        AddNodeDropdown.SetValueWithoutNotify(0);
    }

    /// <summary>
    /// Adds a new Action.
    /// </summary>
    public void AddAction()
    {
        // Unlike the other overloads, this one uses the single prefab field and does no placement,
        // start-node check, theming or language reload.
        var newBox = Instantiate(prefab, UIParent.transform);
        newBox.name = Guid.NewGuid().ToString();
        actions.Add(newBox.name, newBox.GetComponent<ActionObject>());
    }

    public void ClearAll()
    {
        // The loop runs over an array copy because RemoveAction removes entries from actions while
        // the loop runs.
        foreach (var actionKv in actions.ToArray()) {
            RemoveAction(actionKv.Key);
        }

        // Clearing afterwards also drops connections that weren't attached to any listed node,
        // which RemoveAction's per-node search doesn't reach.
        actions.Clear();
        connections.Clear();
    }

    /// <summary>
    /// Deletes an action and removes all its connections.
    /// </summary>
    /// <param name="id"></param>
    public void RemoveAction(string id)
    {
        try {
            // GetConnectionsToObject returns a new list, so removing connections inside this loop
            // doesn't disturb the enumeration.
            var conns = GetConnectionsToObject(id);
            foreach (var conn in conns) {
                RemoveConnection(conn);
            }
        } catch (NullReferenceException) { }
        // Only NullReferenceException is caught, so an ID missing from actions still raises
        // KeyNotFoundException to the caller.
        try {
            Destroy(actions[id].gameObject);
            actions.Remove(id);
        } catch (NullReferenceException) { }
    }

    /// <summary>
    /// Starts a connection.
    /// </summary>
    /// <param name="outputID"></param>
    /// <param name="actionID"></param>
    public void StartConnection(string outputID, string actionID)
    {
        // The line starts at the output endpoint's RectTransform, and LineDrawer is told whether
        // the source node is a GameObjectAction.
        LineDrawer.Instance.StartConnection(actions[actionID].GetOutput(outputID).GetComponent<RectTransform>(), outputID,
            actions[actionID] is GameObjectAction);
        currentOutput = actionID;
    }

    /// <summary>
    /// Ends a connection. IDs are for the input and the action.
    /// </summary>
    /// <param name="inputID"></param>
    /// <param name="actionID"></param>
    public void EndConnection(string inputID, string actionID)
    {
        // Holding Left Alt forces the weld timer flag in the unrestricted branch, and it also
        // decides where AddConnection puts the new entry.
        bool overRideConnectionInputCheck = Input.GetKey(KeyCode.LeftAlt);

        // When the target limits its inputs, the source node's runtime type must equal one of the
        // accepted types exactly; a subclass is not accepted.
        if (actions[actionID].LimitInputTypes())
        {
            List<Type> acceptedTypes = actions[actionID].GetAcceptedInputTypes();
            var currentAction = actions[currentOutput].GetComponent<ActionObject>();
            var weHaveConnection = false;
            foreach (Type t in acceptedTypes) {
                if (t == currentAction.GetType()) {
                    weHaveConnection = true;
                    var weld = actions[actionID] is WeldAction;
                    var targetInput = actions[actionID].GetInput(inputID);
                    // The flag is true only for a WeldAction whose first input has no connection
                    // yet and is the input being connected. For a weld with inputs [A, B] and A
                    // still free, connecting to A gives true and connecting to B gives false.
                    var timer = weld && !HasConnectionByEndpoint(actions[actionID].inPuts[0].name) && (actions[actionID].inPuts[0] == targetInput);
                    AddConnection(LineDrawer.Instance.EndConnection(actions[actionID].GetInput(inputID).GetComponent<RectTransform>(), inputID, timer));
                    break;
                }
            }

            // With no matching type, the pending line is dropped and InputAdded is not called.
            if (!weHaveConnection) {
                EndConnection();
                return;
            }
            // InputAdded runs only after the connection has been stored.
            actions[actionID].InputAdded(inputID);

        }
        else
        {
            var weld = actions[actionID] is WeldAction;
            var targetInput = actions[actionID].GetInput(inputID);
            var timer = weld && !HasConnectionByEndpoint(actions[actionID].inPuts[0].name) && (actions[actionID].inPuts[0] == targetInput);
            if (overRideConnectionInputCheck)
            {
                timer = true;
            }

            // The line is finished and the resulting LineObject is stored as a connection.
            AddConnection(LineDrawer.Instance.EndConnection(actions[actionID].GetInput(inputID).GetComponent<RectTransform>(), inputID, timer));

            actions[actionID].InputAdded(inputID);
        }
    }

    /// <summary>
    /// End a connection but out of the world.
    /// </summary>
    public void EndConnection()
    {
        LineDrawer.Instance.EndConnection();
    }

    /// <summary>
    /// Moves the export of an connection.
    /// </summary>
    /// <param name="position"></param>
    public void DragConnection(Vector2 position)
    {
        LineDrawer.Instance.DragConnection(position);
    }

    /// <summary>
    /// Kind of dirty wrapper to create a connection.
    /// </summary>
    /// <param name="lineObj"></param>
    public void AddConnection(LineObject lineObj)
    {
        // The connection takes its endpoints and key from the line object, so the connection key
        // and the line's ID are the same string.
        AddConnection(lineObj.startID, lineObj.endID, lineObj.id);
    }

    /// <summary>
    /// Stores a new connection.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="connection"></param>
    public void AddConnection(string from, string to, string connection)
    {
        Connection con = new Connection()
        {
            fromId = from,
            toId = to,
            connectionId = connection
        };

        // With Left Alt held, the dictionary is rebuilt with the new entry first, so first-match
        // lookups such as GetConnectionByEndPointId find it before older connections. In either
        // branch, a connection ID that is already present throws ArgumentException.
        if (Input.GetKey(KeyCode.LeftAlt)) {
            connections = new Dictionary<string, Connection> { { connection, con } }.Concat(connections).ToDictionary(k => k.Key, v => v.Value);
        }
        else {
            connections.Add(connection, con);
        }
    }

    /// <summary>
    /// Removes a connection by its key (not the endpoints that may share it!)
    /// </summary>
    /// <param name="connectionId"></param>
    public void RemoveConnection(string connectionId)
    {
        // The drawn line is removed first, then the entry; removing a key that isn't present
        // leaves connections unchanged.
        LineDrawer.Instance.RemoveLine(connectionId);
        connections.Remove(connectionId);
    }

    /// <summary>
    /// Removes the connection from the endpoint.
    /// </summary>
    /// <param name="id"></param>
    public void RemoveConnectionByEndPointId(string id)
    {
        bool overRideConnectionInputCheck = Input.GetKey(KeyCode.LeftAlt);

        if (HasConnectionByEndpoint(id)) {
            // With Left Alt held, the last matching connection is removed, otherwise the first.
            // For an endpoint with connections c1 then c2, a plain click removes c1 and an Alt
            // click removes c2.
            RemoveConnection(overRideConnectionInputCheck ? connections.Where(x => x.Value.fromId.Equals(id) || x.Value.toId.Equals(id)).Last().Value.connectionId : connections.Where(x => x.Value.fromId.Equals(id) || x.Value.toId.Equals(id)).First().Value.connectionId);
        }
    }

    /// <summary>
    /// Checks ig there is at least one connection to/from a specific object.
    /// </summary>
    /// <param name="id">the object details</param>
    /// <returns>true if there are, false otherwise</returns>
    public bool HasConnectionByEndpoint(string id)
    {
        // True when the ID is the from or the to endpoint of at least one connection; two passes
        // count the matches, but only whether the sum is above zero matters.
        return connections.Count(x => x.Value.fromId.Equals(id)) + connections.Count(x => x.Value.toId.Equals(id)) > 0;
    }

    /// <summary>
    /// Finds the first connection related to the specific endpoint.
    /// </summary>
    /// <param name="id">the endpoint which shall be found</param>
    /// <returns>the connection</returns>
    public Connection GetConnectionByEndPointId(string id)
    {
        // Throws InvalidOperationException when nothing matches, so callers check
        // HasConnectionByEndpoint first.
        return connections.Where(x => x.Value.fromId.Equals(id) || x.Value.toId.Equals(id)).First().Value;
    }

    /// <summary>
    /// Finds all connections related to the specific endpoint.
    /// </summary>
    /// <param name="id">the endpoint which shall be found</param>
    /// <returns>all connections</returns>
    public Connection[] GetConnectionsByEndPointId(string id) {
        List<Connection> retval = new List<Connection>();
        // Returns a new array, which is empty when no connection touches the endpoint.
        connections.Where(x => x.Value.fromId.Equals(id) || x.Value.toId.Equals(id)).ToList().ForEach(x => retval.Add(x.Value));
        return retval.ToArray();
    }

    /// <summary>
    /// Gets the connection rendered by the line object according to its identification string.
    /// </summary>
    /// <param name="id">The connection ID</param>
    /// <returns>the connection</returns>
    public Connection GetConnectionById(string id)
    {
        // A missing ID throws InvalidOperationException from First instead of the indexer's
        // KeyNotFoundException.
        return connections.Where(x => x.Key.Equals(id)).First().Value;
    }

    /// <summary>
    /// Returns a list who lists all strings to all connections to an object.
    /// </summary>
    /// <param name="id">the object</param>
    /// <returns></returns>
    public List<string> GetConnectionsToObject(string id)
    {
        var list = new List<string>();
        foreach (var con in connections) {
            // A connection counts when it ends at one of the node's inputs or starts at one of its
            // outputs; actions[id] throws for an unknown ID whenever at least one connection
            // exists.
            if (actions[id].GetInputs().Contains(con.Value.toId) || actions[id].GetOutputs().Contains(con.Value.fromId)) list.Add(con.Key);
        }

        return list;
    }

    /// <summary>
    /// Returns a list who lists all strings to all input-connections to an object.
    /// </summary>
    /// <param name="id">the object</param>
    /// <returns></returns>
    public List<string> GetInputConnectionsToObject(string id)
    {
        var list = new List<string>();
        foreach (var con in connections) {
            // Same test as GetConnectionsToObject, restricted to connections that end at the
            // node's inputs.
            if (actions[id].GetInputs().Contains(con.Value.toId)) list.Add(con.Key);
        }

        return list;
    }

    /// <summary>
    /// Returns a list who lists all strings to all output-connections to an object.
    /// </summary>
    /// <param name="id">the object</param>
    /// <returns></returns>
    public List<string> GetOutputConnectionsToObject(string id)
    {
        var list = new List<string>();
        foreach (var con in connections) {
            // Same test, restricted to connections that start at the node's outputs.
            if (actions[id].GetOutputs().Contains(con.Value.fromId)) list.Add(con.Key);
        }

        return list;
    }

    /// <summary>
    /// Manually starts the connection-based trigger process.
    /// </summary>
    /// <param name="id"></param>
    public void Trigger(string id)
    {
        // Handlers must not add or remove connections while this runs, because the dictionary is
        // being enumerated; with no subscribers the null-conditional call does nothing.
        foreach (var con in connections.Where(x => x.Value.fromId.Equals(id))) {
            OnTrigger?.Invoke(con.Value.toId);
        }
    }


    /// <summary>
    /// Directly triggers an action
    /// </summary>
    /// <param name="id">the action</param>
    public void DirektTrigger(string id)
    {
        // Unlike Trigger, this call has no null check, so it needs at least one subscriber to
        // OnTrigger.
        OnTrigger(id);
    }

    public bool HasConnection(string id)
    {
        // Checks only outgoing connections, unlike HasConnectionByEndpoint, which checks both
        // directions.
        return connections.Any(x => x.Value.fromId.Equals(id));
    }

    public ActionObject GetActionByInOut(string id)
    {
        // Returns the first node that owns the endpoint as an input or an output, and throws
        // InvalidOperationException when no node owns it.
        return actions.Where(x => x.Value.GetOutputs().Any(y => y.Equals(id)) || x.Value.GetInputs().Any(y => y.Equals(id)))
                .First().Value;
    }

    public ActionObject GetActionByIn(string id)
    {
        // Throws InvalidOperationException when no node has this input.
        return actions.Where(x => x.Value.GetInputs().Any(y => y.Equals(id))).First().Value;
    }

    public ActionObject[] GetActionsByOut(string id) {
        List<ActionObject> retval = new List<ActionObject>();
        // Returns every node with this output, and an empty array when there are none.
        actions.Where(x => x.Value.GetOutputs().Any(y => y.Equals(id))).ToList().ForEach(x => retval.Add(x.Value));
        return retval.ToArray();
    }

    public ActionObject[] GetActionsByIn(string id) {
        List<ActionObject> retval = new List<ActionObject>();
        // Returns every node with this input, and an empty array when there are none.
        actions.Where(x => x.Value.GetInputs().Any(y => y.Equals(id))).ToList().ForEach(x => retval.Add(x.Value));
        return retval.ToArray();
    }

    public ActionObject GetActionById(string id)
    {
        // Throws KeyNotFoundException for an unknown ID.
        return actions[id];
    }

    public void TOJson()
    {
        // The serialized graph only goes to the log and is not stored anywhere.
        Debug.Log(JsonConvert.SerializeObject(actions));
    }

    public IEnumerator RestoreOnly() {
        // Replays the scene state up to the start node while the loading window shows. The window
        // is hidden once fastForwarding drops; if ClickedOn returns early without setting that
        // flag, the wait ends at once.
        var startObj = FindObjectOfType<StartAction>();
        if (startObj) {
            pb_MonoBehaviourSingleton<LoadingManager>.instance.SetLoading();
            pb_MonoBehaviourSingleton<LoadingManager>.instance.ShowWindow();
            ClickedOn(startObj.name);
            while (fastForwarding) {
                yield return null;
            }

            pb_MonoBehaviourSingleton<LoadingManager>.instance.HideWindow(false);

        }
    }

    public void ClickedOn(string id)
    {
        {
            // Holding Left Alt applies only the clicked positioning node's final position, with no
            // reset of other nodes, and leaves lastClickedOn unchanged.
            if (Input.GetKey(KeyCode.LeftAlt)) {
                var act = GetActionById(id);
                if (act is MoveAction moveAction) {
                    moveAction.GetInputGO();
                    moveAction.FinalPosition();
                }

                if (act is HoldPositionAction holdAction) {
                    holdAction.GetInputGO();
                    holdAction.FinalPosition();
                }

                if (act is PositionAction posAction) {
                    posAction.GetInputGO();
                    posAction.FinalPosition();
                }

                return;
            }
        }
        //If we have clicked the last object again...
        if (lastClickedOn == id) return;

        // Stays true until the replay ends; RestoreOnly waits on this flag.
        fastForwarding = true;

        // A plain click replays the whole chain in a coroutine. With Shift held, only the clicked
        // node is applied, at once, and the flag is cleared within this call.
        if (!isShiftKeyDown)
        {
            StartCoroutine(SlowClickOn(id));
        }
        else
        {
            //Try to set resource selection when one of these objects is clicked..
            ActionObject act = GetActionById(id);
            if (act is GameObjectAction obj) {
                pb_Selection.SetSelection(obj.GetGameObject());
            }

            if (act is ToolAction toolObj)
            {
                var go = toolObj.GetGameObject();
                if (go)
                {
                    pb_Selection.SetSelection(go);
                }
            }
            //try to move the object directly if it is a positioning object
            if (act is MoveAction move) {
                move.FinalPosition();
            }

            if (act is HoldPositionAction holdMove) {
                holdMove.FinalPosition();
            }

            if (act is PositionAction pos) {
                pos.FinalPosition();
            }
            if (act is WeldAction weld) {
                weld.Reparent();
            }

            if (act is ShowHideAction showhide) {
                showhide.SetActualState();
            }

            fastForwarding = false;
        }

    }
    private IEnumerator SlowClickOn(string id)
    {
        // Recorded first, so a second click on the same node while the replay runs is ignored.
        lastClickedOn = id;
        //First, try to set resource selection when one of these objects is clicked..
        ActionObject act = GetActionById(id);
        if (act is GameObjectAction obj) {
            pb_Selection.SetSelection(obj.GetGameObject());
        }
        if (act is ToolAction toolObj) {
            var go = toolObj.GetGameObject();
            if (go) {
                pb_Selection.SetSelection(go);
            }
        }

        // Without a start node only the selection above changes, and the replay is skipped.
        if (!FindObjectOfType<StartAction>())
        {
            fastForwarding = false;
            yield break;
        }

        // BuildActionList lists the clicked node first and then nodes further back along the
        // connections. Reversing the list puts the ones found last first and the clicked node
        // last.
        var actionList = BuildActionList(id);
        actionList.Reverse();

        //First disable all
        var allActions = FindObjectsOfType<ActionObject>();
        foreach (var action in allActions) {
            if (action is HoldPositionAction holdTemp) {
                holdTemp.StartPosition();
            } else if (action is PositionAction posTemp) {
                posTemp.StartPosition();
            } else if (action is MoveAction moveTemp) {
                moveTemp.StartPosition();
            } else if (action is WeldAction weld) {
                weld.RestoreWeld();
                yield return null;
            } else if (action is ShowHideAction showhide) {
                showhide.RestoreOriginalState();
            }
        }

        // Final states are then applied in list order, with one frame after each weld is
        // reparented.
        foreach (var action in actionList) {
            if (action is MoveAction move) {
                move.FinalPosition();
            }

            if (action is HoldPositionAction holdMove) {
                holdMove.FinalPosition();
            }

            if (action is PositionAction pos) {
                pos.FinalPosition();
            }

            if (action is WeldAction weld) {
                weld.Reparent();
                yield return null;
            }

            if (action is ShowHideAction showhide) {
                showhide.SetActualState();
            }
        }

        // Clearing the selection and setting it again one frame later re-selects the same object
        // after the inspector is rebuilt.
        pb_MonoBehaviourSingleton<pb_Hierarchy>.instance.RebuildInspector();
        var selection = pb_Selection.activeGameObject;
        pb_Selection.Clear();
        yield return null;
        pb_Selection.SetSelection(selection);

        fastForwarding = false;
    }

    /// <summary>
    /// Walks backwards breadth-first from the clicked node through its input connections and
    /// collects WeldAction, PositionAction, MoveAction and ShowHideAction nodes. Only welds are
    /// guarded against being listed twice, so other nodes can appear more than once and are then
    /// applied again.
    /// </summary>
    private List<ActionObject> BuildActionList(string id)
    {
        ActionObject action = GetActionById(id);
        var retval = new List<ActionObject>();
        var currentAction = action;
        // The clicked node itself is listed first when it is one of the four collected types.
        if (currentAction is WeldAction) {
            retval.Add(currentAction);
        }
        if (currentAction is PositionAction) {
            retval.Add(currentAction);
        }
        if (currentAction is MoveAction) {
            retval.Add(currentAction);
        }
        if (currentAction is ShowHideAction) {
            retval.Add(currentAction);
        }

        var toSearch = new Queue<ActionObject>();
        // Each action is walked once, so a course with a loop ends the walk.
        var walked = new HashSet<ActionObject> { action };

        // The first pass uses the clicked node, because the queue is still empty.
        do {
            if (toSearch.Count > 0) {
                currentAction = toSearch.Dequeue();
            }

            // Shared by all inputs and outputs of the current node, so a connection is skipped
            // only when it reaches the same node as the one just before it.
            ActionObject lastReached = null;
            foreach (var inPut in currentAction.inPuts) {
                if (HasConnectionByEndpoint(inPut.name)) {
                    foreach (var connection in GetConnectionsByEndPointId(inPut.name)) {
                        // For an input endpoint the connection's fromId is the upstream output, so
                        // this finds the predecessor node.
                        var newAction = GetActionByInOut(connection.fromId);
                        if (lastReached == newAction) {
                            continue;
                        }

                        lastReached = newAction;

                        if (retval.Contains(newAction) && newAction is WeldAction) {
                            continue;
                        }

                        if (newAction is WeldAction) {
                            retval.Add(newAction);
                        }
                        if (newAction is PositionAction) {
                            retval.Add(newAction);
                        }
                        if (newAction is MoveAction) {
                            retval.Add(newAction);
                        }
                        if (newAction is ShowHideAction) {
                            retval.Add(newAction);
                        }

                        // The walked set lets each node be queued at most once.
                        if (walked.Add(newAction)) {
                            toSearch.Enqueue(newAction);
                        }

                    }
                }
            }

            // The output side only picks up ShowHideAction nodes fed by nodes visited earlier,
            // never by the clicked node, and never queues them. For a predecessor P with outputs
            // to the clicked node C and to a ShowHide S, S is added.
            foreach (var outPut in currentAction.outPuts) {
                if (HasConnectionByEndpoint(outPut.name)) {
                    foreach (var connection in GetConnectionsByEndPointId(outPut.name)) {
                        var newAction = GetActionByInOut(connection.toId);
                        if (lastReached == newAction) {
                            continue;
                        }

                        lastReached = newAction;
                        if (retval.Contains(newAction) && newAction is WeldAction) {
                            continue;
                        }

                        if (currentAction != action && newAction is ShowHideAction) {
                            retval.Add(newAction);
                        }
                    }
                }
            }
        } while (toSearch.Count <= 1000 && toSearch.Count > 0);

        return retval;
    }

    private List<ActionObject> BuildActionListForward(string id)
    {
        ActionObject action = GetActionById(id);
        var retval = new List<ActionObject>();
        var currentAction = action;
        var toSearch = new Queue<ActionObject>();

        do
        {
            if (toSearch.Count > 0)
            {
                currentAction = toSearch.Dequeue();
            }
            foreach (var outPut in currentAction.outPuts)
            {
                if (HasConnectionByEndpoint(outPut.name))
                {
                    // Only the first connection found for each output is followed; WeldAction,
                    // PositionAction and MoveAction nodes downstream are collected, and every
                    // reached node is queued.
                    var connection = GetConnectionByEndPointId(outPut.name);
                    var newAction = GetActionByInOut(connection.toId);
                    if (newAction is WeldAction) {
                        retval.Add(newAction);
                    }
                    if (newAction is PositionAction) {
                        retval.Add(newAction);
                    }
                    if (newAction is MoveAction) {
                        retval.Add(newAction);
                    }

                    toSearch.Enqueue(newAction);

                }
            }
        } while (toSearch.Count > 0);

        return retval;
    }

    void Update(){

        // Read every frame so ClickedOn can choose between the full replay and the single-node
        // apply.
        isShiftKeyDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        //Right mouse button.
        if (StageWindow.alpha < 0.5f) return;

        {
            // A right-button release opens the add-node menu, but only while the stage manager
            // button is on.
            if (Input.GetMouseButtonUp(1) && FindObjectOfType<pb_StageManagerButton>().isOn)
            {
                // Releases outside the stage window are ignored.
                if (!RectTransformUtility.RectangleContainsScreenPoint(StageWindow.GetComponent<RectTransform>(),
                    Input.mousePosition)) return;

                // Tells AddAction to place the next node at rightClickPos instead of the screen
                // centre.
                rightClickMenu = true;
                AddNodeDropdown.Show();

                // The shown dropdown's list is found by name right after Show so it can be moved
                // to the cursor.
                var dropdown = GameObject.Find("Dropdown List");
                if (dropdown)
                {
                    if (RectTransformUtility.ScreenPointToWorldPointInRectangle(UIParent.transform as RectTransform,
                        Input.mousePosition, null, out var pos))
                    {
                        rightClickPos = pos;
                        // The list is moved right by half the dropdown's sizeDelta width, for
                        // example 80 units for a width of 160.
                        dropdown.transform.position = pos + Vector3.right * (AddNodeDropdown.transform as RectTransform).sizeDelta.x / 2;
                    }
                    else
                    {
                        // When the cursor can't be mapped onto UIParent, the menu closes and
                        // centre placement returns.
                        AddNodeDropdown.Hide();
                        rightClickMenu = false;
                    }
                }
            }
            else if (rightClickMenu && Input.GetMouseButtonUp(0))
            {
                // A left-button release ends right-click placement mode.
                rightClickMenu = false;
            }
        }
        //End right mouse button
    }

    public Dropdown AddNodeDropdown;
    /// <summary>
    /// Update does nothing while this group's alpha is below 0.5.
    /// </summary>
    public CanvasGroup StageWindow;
    bool rightClickMenu = false;

    /// <summary>
    /// World position of the last right-click, used by AddAction while rightClickMenu is set.
    /// </summary>
    private Vector3 rightClickPos = Vector3.zero;
    /// <summary>
    /// True while a replay started by ClickedOn is running.
    /// </summary>
    internal bool fastForwarding;
    /// <summary>
    /// ID of the node whose state was last replayed; clicking it again does nothing.
    /// </summary>
    string lastClickedOn = "";
    bool isShiftKeyDown;
}
