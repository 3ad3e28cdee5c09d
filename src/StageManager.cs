/*
 * Tracks progress through numbered stages and notifies subscribers when the stage advances.
 * AddPartToStage registers parts per stage, and each FinishCurrentStage call uses one up. The call
 * that finds one or no parts left moves to the next stage and calls every OnStageChanged handler
 * with the new number.
 */
using GILES;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageManager : pb_MonoBehaviourSingleton<StageManager>
{
    /// <summary>
    /// Handlers are kept in a list, so subscribing the same delegate twice calls it twice, and each
    /// removal drops one copy.
    /// </summary>
    private readonly List<StageOnStageChanged> OnStageChangedHandlers = new List<StageOnStageChanged>();

    public int CurrentStage = 1;

    private List<int> partsPerStage = new List<int>(6);

    public delegate void StageOnStageChanged(int stage);

    public event StageOnStageChanged OnStageChanged
    {
        add
        {
            OnStageChangedHandlers.Add(value);
        }

        remove
        {
            OnStageChangedHandlers.Remove(value);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Six zero counters cover stages 1 to 6. The stage methods index this list, so they need
        // Start to have run.
        partsPerStage.Add(0);
        partsPerStage.Add(0);
        partsPerStage.Add(0);
        partsPerStage.Add(0);
        partsPerStage.Add(0);
        partsPerStage.Add(0);
    }

    public void AddPartToStage(int stage)
    {
        if (stage < 1)
            return;
        partsPerStage[stage - 1]++;
    }

    public void FinishCurrentStage()
    {
        // Example: stage 1 with 3 parts goes to 2, then 1, and the third call advances to stage 2,
        // leaving that counter at 1.
        if (partsPerStage[CurrentStage - 1] > 1)
        {
            partsPerStage[CurrentStage - 1] -= 1;
        }
        else
        {
            CurrentStage++;
            Debug.Log("Entering stage " + CurrentStage);
            OnNextStage();
        }
    }

    private void OnNextStage()
    {
        try
        {
            // Each handler's exception is logged so that later handlers still run. A handler that
            // subscribes or unsubscribes during the loop makes the list enumerator throw; the
            // outer catch logs this and the remaining handlers are skipped.
            foreach (StageOnStageChanged handler in OnStageChangedHandlers)
            {
                try
                {
                    handler(CurrentStage);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Failed Current Event OnStageChangedHandlers - " + e.Message);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Failed Events OnStageChangedHandlers - " + e.Message);
        }
    }
}
