/*
 * Copies finger bone rotations from one rig to another each frame, smoothing them over a moving
 * window, and mirrors thumb joints from thumb1 onto thumb2. Each from bone keeps a queue of its
 * last AvgClamp remapped angle samples, and their average goes to the to bone at the same index,
 * so the two arrays must line up one for one. Thumb joints are copied without smoothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandCopy : MonoBehaviour
{
    /// <summary>
    /// Window size in frames; the while loop trims older samples, so lowering it at runtime shrinks
    /// the queues within one frame.
    /// </summary>
    public int AvgClamp = 5;
    public bool clampFingers = false;
    public GameObject[] from;
    public GameObject[] to;
    public GameObject[] thumb1;
    public GameObject[] thumb2;
    public Vector3 thumbOffset = new Vector3(90,0,0);

    private List<Queue<Vector3>> fromQueue;
    private List<Queue<Vector3>> thumbQueue;

    private void Start()
    {
        fromQueue = new List<Queue<Vector3>>();
        thumbQueue = new List<Queue<Vector3>>();

        for(int i = 0; i < from.Length; i++)
        {
            fromQueue.Add(new Queue<Vector3>());
        }

        for(int i = 0; i < thumb1.Length; i++)
        {
            thumbQueue.Add(new Queue<Vector3>());
        }
    }

    private void Update()
    {
        for(int i = 0; i < from.Length; i++)
        {
            // Source axes are reordered as (y, z, -x); with clampFingers on, the second target
            // axis is capped at 20 and the third is kept within -10..10.
            fromQueue[i].Enqueue(new Vector3(
                Macro.ClampAngle(from[i].transform.localEulerAngles.y),
                clampFingers ? Mathf.Min(Macro.ClampAngle(from[i].transform.localEulerAngles.z), 20f) : Macro.ClampAngle(from[i].transform.localEulerAngles.z),
                clampFingers ? Mathf.Min(10f,Mathf.Max(-10f,Macro.ClampAngle(-from[i].transform.localEulerAngles.x))): Macro.ClampAngle(-from[i].transform.localEulerAngles.x)
            ));
            while (fromQueue[i].Count > AvgClamp)
            {
                fromQueue[i].Dequeue();
            }
        }

        for(int i = 0; i < from.Length; i++)
        {
            Vector3 avgV = new Vector3();
            foreach(Vector3 d in fromQueue[i])
            {
                avgV += d;
            }
            // Plain average of the angles folded to -180..180, so 350 and 10 average to 0.
            avgV /= (float)fromQueue[i].Count;
            to[i].transform.localEulerAngles = avgV;
        }

        // Only the first thumb joint gets thumbOffset: without clamping, source (10, 20, 30)
        // becomes (-20, -10, -30) + (90, 0, 0) = (70, -10, -30).
        Vector3 inV = thumb1[0].transform.localEulerAngles;
        thumb2[0].transform.localEulerAngles = new Vector3(
                -inV.y,
                clampFingers ? Mathf.Min(Macro.ClampAngle(-inV.x),0f) : -inV.x,
                -inV.z)
                +thumbOffset;  

        for(int i = 1; i < thumb1.Length; i++)
        {
            Vector3 aV = thumb1[i].transform.localEulerAngles;
            thumb2[i].transform.localEulerAngles = new Vector3(
                -aV.y,
                clampFingers ? Mathf.Min(Macro.ClampAngle(-aV.x),0f) : -aV.x,
                -aV.z);
        }
    }
}
