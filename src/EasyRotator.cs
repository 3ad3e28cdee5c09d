/*
 * Rotates its transform by axisSpeed degrees every frame, and fires delayedEvent once, 1.5 seconds
 * after Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class EasyRotator : MonoBehaviour
{
    public UnityEvent delayedEvent = new UnityEvent();
    public Vector3 axisSpeed = Vector3.zero;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.5f);
        this.delayedEvent.Invoke();
    }

    protected void Update()
    {
        this.transform.Rotate(this.axisSpeed);
    }
}
