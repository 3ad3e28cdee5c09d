/*
 * Runs the start node of a level's action graph. Start refreshes Macro's TCD cache and, on quality
 * courses, replaces the single output with a quality output set. Play resets the user statistics,
 * fires the first output, and starts every FinishAction timer and the conveyor belt. StartGood and
 * StartBad fire the second and third outputs. GetInputGood and GetInputsBad follow connections
 * from inputs 0 and 1 back to the GameObjects of their source actions. The serialization
 * constructor rebuilds the component on the scene object that has the saved name.
 */
using System;
using System.Collections.Generic;
using GILES;
using GILES.DataModel;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StartAction : ActionObject
{
    [SerializeField]
    GameObject buttonImage;
    [SerializeField]
    GameObject buttonText;
    [SerializeField]
    GameObject QualityOutput;

    /// <summary>
    /// The action string holds the runtime type name, "StartAction". Other code matches such
    /// strings by substring, so the class name matters.
    /// </summary>
    void Awake()
    {
        action = this.GetType().Name;
    }

    public override void Start()
    {
        base.Start();
        // On quality courses, QualityOutput is shown in place of outPuts[0], so the run can branch
        // through StartGood and StartBad.
        if (SavedUser.instance.courseType == SavedUser.CourseType.Quality)
        {
            ShowQualityConnections();
        }
        // The active list is cleared before cacheAllTCD runs, so each Start refills it from empty.
        Macro.allActiveTCD.Clear();
        Macro.cacheAllTCD();
    }

    void OnDisable()
    {
        Debug.Log(setupOk);
    }

    public void Play()
    {
        // While the level is being edited, Play returns at once, so no run, timers or statistics
        // start.
        if(SavedUser.instance.isEditor)
        {
            return;
        }
        Debug.Log("Play");
        // A start node whose connection points were never built is destroyed, and the level
        // loader's handler is called. The return keeps the null outPuts from being indexed below.
        if (inPuts == null || outPuts == null)
        {
            Destroy(gameObject);
            LevelEditorOnLoaded.instance.HotFixForStartWithMoreStartActions();
            return;
        }

        // Penalties, recognitions and spent times from an earlier run are dropped so the new run's
        // statistics start empty.
        UserStatManager.instance.PenaltyList.Clear();
        UserStatManager.instance.RecognitionList.Clear();
        UserStatManager.instance.TimeSpendList.Clear();
        // Only outPuts[0] is fired here, even on quality courses.
        TriggerOutput(outPuts[0].name);

        foreach (FinishAction finishAction in FindObjectsOfType<FinishAction>())
        {
            finishAction.StartTimer();
        }

        ConveyorBeltManager.instance.started = true;

        ConveyorBeltManager.instance.InitItems();
        SavedUser.instance?.LevelStarted();
        HandStatistics.instance?.StartCollecting(true);
    }

    public void ShowQualityConnections()
    {
        QualityOutput.SetActive(true);
        outPuts[0].SetActive(false);
    }

    public void HideQualityConnections()
    {
        QualityOutput.SetActive(false);
        outPuts[0].SetActive(true);
    }

    public void StartGood()
    {
        TriggerOutput(outPuts[1].name);
    }

    public void StartBad()
    {
        TriggerOutput(outPuts[2].name);
    }

    /// <summary>
    /// Follows the single connection into input 0 to the action at its source. That action's
    /// GameObject is returned if it is a GameObjectAction, WeldAction or ToolAction. Any other type
    /// gives null, and any exception thrown by the lookups also gives null.
    /// </summary>
    internal GameObject GetInputGood()
    {
        try
        {
            Connection con = Controller.Instance.GetConnectionByEndPointId(GetInput(0));
            ActionObject ao = Controller.Instance.GetActionByInOut(con.fromId);
            GameObject resultgo = null;

            if (ao is GameObjectAction)
            {
                resultgo = (ao as GameObjectAction).GetGameObject();
            }
            if (ao is WeldAction)
            {
                resultgo = (ao as WeldAction).GetGameObject();
            }
            if (ao is ToolAction)
            {
                resultgo = (ao as ToolAction).GetGameObject();
            }

            return resultgo;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Works like GetInputGood, but for every connection into input 1. A source of an unsupported
    /// type adds a null entry, so the list can hold nulls. The whole result is null if any lookup
    /// throws.
    /// </summary>
    internal List<GameObject> GetInputsBad()
    {
        try
        {
            Connection[] cons = Controller.Instance.GetConnectionsByEndPointId(GetInput(1));
            List<GameObject> resultgo = new List<GameObject>();
            foreach (Connection con in cons)
            {
                ActionObject ao = Controller.Instance.GetActionByInOut(con.fromId);

                GameObject go = null;

                if (ao is GameObjectAction)
                {
                    go = (ao as GameObjectAction).GetGameObject();
                }
                if (ao is WeldAction)
                {
                    go = (ao as WeldAction).GetGameObject();
                }
                if (ao is ToolAction)
                {
                    go = (ao as ToolAction).GetGameObject();
                }
                resultgo.Add(go);
            }

            return resultgo;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void PositionResaver()
    {
        // GetInputGO's return value is discarded, so this loop only matters through what each
        // PositionAction stores for itself.
        foreach (PositionAction positionAction in FindObjectsOfType<PositionAction>())
        {
            positionAction.GetInputGO();
        }
    }

    /// <summary>
    /// Deserialization fills a new StartAction added to the scene object named by the saved "name",
    /// not this instance. It restores the accepted input types, the input and output ID maps, and
    /// the local position.
    /// </summary>
    public StartAction(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    : base(info, context)
    {
        StartAction sa = GameObject.Find((string)info.GetValue("name", typeof(string))).AddComponent<StartAction>();
        sa.acceptInputTypes = (List<TypeReferences.ClassTypeReference>)info.GetValue("acceptInputTypes", typeof(List<TypeReferences.ClassTypeReference>));
        sa.inIDs = (Dictionary<string, GameObject>)info.GetValue("inIDs", typeof(Dictionary<string, GameObject>));
        sa.outIDs = (Dictionary<string, GameObject>)info.GetValue("outIDs", typeof(Dictionary<string, GameObject>));
        sa.transform.localPosition = (Vector3)info.GetValue("localPos", typeof(Vector3));
    }
}
