/*
 * Measures how often hand tracking sees a hand. While collecting, a coroutine adds one sample
 * every 0.5 s of real time, true when either hand result exists, and GetPercent returns the share
 * of true samples.
 */
using GILES;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ViveHandTracking;

public class HandStatistics : pb_MonoBehaviourSingleton<HandStatistics>
{
    private readonly List<bool> data = new();
    private bool collectData;

    private bool isEditor;

    private void Start()
    {
        // A StartStageOnLoad in the scene marks editor mode, where sampling never runs.
        isEditor = FindObjectOfType<StartStageOnLoad>() != null;
        StartCoroutine(DataCollector());
    }

    public float GetPercent()
    {
        // Returns a 0..1 fraction, so 3 true out of 4 gives 0.75; with no samples the float
        // division gives NaN.
        return (float)data.Count(x => x) / data.Count;
    }

    public void StopCollecting(bool purge = true)
    {
        collectData = false;
        if (purge) data.Clear();
    }

    public void StartCollecting(bool clear = true)
    {
        if (clear) data.Clear();
        collectData = true;
    }

    private IEnumerator DataCollector()
    {
        var idleWait = new WaitForSecondsRealtime(0.1f);
        var sampleWait = new WaitForSecondsRealtime(0.5f);

        while (true)
        {
            while (!collectData || isEditor) yield return idleWait;
            GestureResult left = GestureProvider.LeftHand, right = GestureProvider.RightHand;
            if (left != null || right != null) data.Add(true);
            else data.Add(false);
            yield return sampleWait;
        }
    }
}
