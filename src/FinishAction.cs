using System;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ends the run when the flow reaches it, or, with FailAfter, as failed once failTime seconds
/// have passed since the start. AlwaysFail makes every run fail. The end stops the belt and the
/// hand statistics, records success and run time in the run's training, shows the result table
/// and raises the level's end.
/// </summary>
[Serializable]
public class FinishAction : ActionObject
{
    public bool FailAfter;
    public bool AlwaysFail;
    public float failTime;
    public InputField inputTime;
    public Toggle alwaysFailToggle;

    float startTime;
    bool running;

    protected void Awake()
    {
        action = GetType().Name;
    }

    /// <summary>
    /// The time limit typed as MM:SS.ss (or seconds); an empty field sets none.
    /// </summary>
    public void OnFailTimeChanged(string value)
    {
        FailAfter = value != "";
        failTime = FailAfter ? value.Split(':').Aggregate(0f, (time, part) => time * 60 + part.StoF()) : 0;
    }

    public void OnAlwaysFailChanged(bool value) { AlwaysFail = value; }

    public void StartTimer()
    {
        startTime = Time.time;
        running = true;
    }

    new void Update()
    {
        base.Update();
        if (running && FailAfter && Time.time - startTime > failTime)
        {
            EndRun(false);
        }
    }

    public override void Triggered(string id)
    {
        base.Triggered(id);
        StartCoroutine(EndRunAtEndOfFrame());
    }

    /// <summary>
    /// The step that passed the flow here records its result only after that, and a start wired
    /// straight here starts the run only after that, so a running run ends at the end of the
    /// frame, with every step in its record.
    /// </summary>
    IEnumerator EndRunAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        if (running)
        {
            EndRun(!AlwaysFail);
        }
    }

    void EndRun(bool success)
    {
        foreach (FinishAction finish in FindObjectsOfType<FinishAction>())
        {
            finish.running = false;
        }
        ConveyorBeltManager.instance.started = false;
        HandStatistics.instance.StopCollecting(false);
        UserManager.Training training = CurrentTraining(out UserManager.User user);
        if (training != null)
        {
            training.Success &= success;
            training.Time = Time.time - startTime;
            UserManager.instance.UpdateUser(user);
            if (ResultCanvas.Instance)
            {
                ResultCanvas.Instance.ShowResultCanvas(training);
            }
        }
        MiscLogicManager.instance.OnEnded?.Invoke();
    }

    /// <summary>
    /// The signed-in user's latest training of the current level, or null.
    /// </summary>
    internal static UserManager.Training CurrentTraining(out UserManager.User user)
    {
        user = default;
        if (SavedUser.instance.currentUser == null)
        {
            return null;
        }
        user = UserManager.instance.GetUserByName(SavedUser.instance.currentUser.Value.Username);
        return user.trainings?.LastOrDefault(t => t.Name == SavedUser.instance.levelName);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("FailAfter", FailAfter);
        info.AddValue("AlwaysFail", AlwaysFail);
        info.AddValue("failTime", failTime);
    }

    public FinishAction()
    {
    }

    public FinishAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        FailAfter = info.GetBoolean("FailAfter");
        AlwaysFail = info.GetBoolean("AlwaysFail");
        failTime = info.GetSingle("failTime");
    }
}
