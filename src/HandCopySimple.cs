using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies the bone rotations of one hand onto another, averaged over the last AvgClamp frames to
/// smooth them.
/// </summary>
public class HandCopySimple : MonoBehaviour
{
    /// <summary>Number of past frames averaged; higher is smoother but lags more.</summary>
    public int AvgClamp = 5;
    public Transform[] from;
    public Transform[] to;

    private List<Queue<Quaternion>> frames;

    private void Update()
    {
        AddFrame();
        Apply();
    }

    /// <summary>
    /// Stores the source bones' current rotations as one frame, dropping frames beyond AvgClamp.
    /// </summary>
    public void AddFrame()
    {
        if (frames == null)
        {
            frames = new List<Queue<Quaternion>>();
            for (int i = 0; i < from.Length; i++)
                frames.Add(new Queue<Quaternion>());
        }

        for (int i = 0; i < from.Length; i++)
        {
            frames[i].Enqueue(from[i].localRotation);
            while (frames[i].Count > AvgClamp)
                frames[i].Dequeue();
        }
    }

    /// <summary>
    /// Sets each target bone to the mean of its stored rotations (a running slerp, so angles
    /// around the wrap average correctly).
    /// </summary>
    private void Apply()
    {
        for (int i = 0; i < from.Length; i++)
        {
            Quaternion avg = Quaternion.identity;
            int n = 0;
            foreach (Quaternion q in frames[i])
            {
                n++;
                avg = n == 1 ? q : Quaternion.Slerp(avg, q, 1f / n);
            }
            to[i].localRotation = avg;
        }
    }
}
