/*
 * Moves a given object onto this transform over about half a second, snaps it, disables its
 * collider, optionally strips its interaction components and reparents it, then raises onFinished.
 * The object is kept in one field, so a second call before the first ends redirects the running
 * coroutine too.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;
using Valve.VR.InteractionSystem;

public class LerpToMe : MonoBehaviour
{
    public bool reparent;
    public bool skipDestroy;
    [ShowIf(nameof(reparent))]
    public Transform newParent;
    public UnityEvent onFinished;
    GameObject target;

    public void DoTheLerp(GameObject item)
    {
        this.target = item;
        StartCoroutine(Lerp());
    }

    System.Collections.IEnumerator Lerp()
    {
        if(target.GetComponent<ThrowableCanDisable>())
        {
            target.GetComponent<ThrowableCanDisable>().ForceDrop();
        }
        float time = 0;
        while (time <= .5f)
        {
            time += Time.deltaTime;

            // Each frame lerps from the current pose, so motion eases out; once time passes 0.5
            // the factor exceeds 1 and is clamped.
            target.transform.position = Vector3.Lerp(target.transform.position, this.transform.position, time / .5f);
            target.transform.rotation = Quaternion.Lerp(target.transform.rotation, this.transform.rotation, time / .5f);
            yield return new WaitForEndOfFrame();
        }

        target.transform.rotation = this.transform.rotation;
        target.transform.position = this.transform.position;

        // With no Collider, GetComponent returns null and the access throws; the catch just skips
        // this step.
        try
        {
            target.GetComponent<Collider>().enabled = false;
        }
        catch
        {
        }

        if(!skipDestroy)
        {
            try
            {
                Destroy(target.GetComponent<ThrowableCanDisable>());
                Destroy(target.GetComponent<Interactable>());
                Destroy(target.GetComponent<VelocityEstimator>());
            }
            catch
            {
            }
        }

        // Reparenting keeps the world pose, so the object stays where the lerp left it.
        if (reparent && newParent)
        {
            target.transform.SetParent(newParent, true);
        }

        onFinished.Invoke();
    }
}
