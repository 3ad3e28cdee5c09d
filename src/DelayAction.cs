/*
 * Invokes a UnityEvent after delay seconds, either on Start when autostart is set or on each
 * Trigger call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DelayAction : MonoBehaviour
{
    public float delay = 1;
    public bool autostart = false;
    public UnityEvent action;

    void Start()
    {
        if(autostart)
        {
            Trigger();
        }
    }

    public void Trigger()
    {
        // Each call starts its own timer, so overlapping calls each fire the action once.
        StartCoroutine(Delay());
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(this.delay);
        action.Invoke();
    }
}
