/*
 * Stores min and max local Euler angles, each captured from the current pose by an inspector
 * button.
 */
using NaughtyAttributes;
using UnityEngine;

public class FastIKLimit : MonoBehaviour
{
    public Vector3 min;
    public Vector3 max;

    [Button]
    void SetMin(){
        min = transform.localEulerAngles;
    }

    [Button]
    void SetMax(){
        max = transform.localEulerAngles;
    }
}
