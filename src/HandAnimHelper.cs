/*
 * Switches a tracked hand between live bone copying and Animator-driven poses. Each pose method
 * stops pending coroutines, enables the Animator and fires a trigger. It then disables the
 * HandCopy on this object, hides handRenderer, shows handSimpleCopy and calls AddFrame on its
 * HandCopySimple AvgClamp times. GrabItem chooses the pose from the name of the object held by the
 * parent HackedHand. SetAnimIdle hands control back to HandCopy through a timed coroutine.
 */
using NaughtyAttributes;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class HandAnimHelper : MonoBehaviour
{
    public GameObject handSimpleCopy;
    public SkinnedMeshRenderer handRenderer;

    [Button]
    public void SetAnimPinch()
    {
        // Cancels a pending DelayedAnimOff so it cannot re-enable HandCopy and restore the
        // renderer in the middle of this pose.
        StopAllCoroutines();
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetTrigger("pinch");

        GetComponent<HandCopy>().enabled = false;
        handRenderer.enabled = false;
        handSimpleCopy.SetActive(true);
        HandCopySimple hcs = handSimpleCopy.GetComponent<HandCopySimple>();
        for(int i = 0; i < hcs.AvgClamp; i++)
        {
            hcs.AddFrame();
        }
    }

    public void SetAnimFist()
    {
        StopAllCoroutines();
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetTrigger("fist");
        
        GetComponent<HandCopy>().enabled = false;
        handRenderer.enabled = false;
        handSimpleCopy.SetActive(true);
        HandCopySimple hcs = handSimpleCopy.GetComponent<HandCopySimple>();
        for(int i = 0; i < hcs.AvgClamp; i++)
        {
            hcs.AddFrame();
        }
    }

    [Button]
    public void SetAnimIdle()
    {
        GetComponent<Animator>().SetTrigger("idle");
        StartCoroutine(DelayedAnimOff());
    }

    private IEnumerator DelayedAnimOff()
    {
        // Re-enables the Animator and sets the trigger again, so the idle transition plays even if
        // the Animator was switched off.
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetTrigger("idle");
        // At 0.6 s after the call the Animator stops and HandCopy resumes. One second later, at
        // 1.6 s, the full renderer returns and the simple copy is hidden.
        yield return new WaitForSeconds(0.6f);
        GetComponent<Animator>().enabled = false;
        GetComponent<HandCopy>().enabled = true;

        yield return new WaitForSeconds(1f);
        handRenderer.enabled = true;
        handSimpleCopy.SetActive(false);
    }

    public void SetScrewdriver(){
        StopAllCoroutines();
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetTrigger("screwdriver");
        GetComponent<HandCopy>().enabled = false;
        handRenderer.enabled = false;

        handSimpleCopy.SetActive(true);
        HandCopySimple hcs = handSimpleCopy.GetComponent<HandCopySimple>();
        for(int i = 0; i < hcs.AvgClamp; i++)
        {
            hcs.AddFrame();
        }    
    }

    public void SetSeegerPlier()
    {
        StopAllCoroutines();
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().SetTrigger("seegerPlier");
        GetComponent<HandCopy>().enabled = false;
        handRenderer.enabled = false;

        handSimpleCopy.SetActive(true);
        HandCopySimple hcs = handSimpleCopy.GetComponent<HandCopySimple>();
        for(int i = 0; i < hcs.AvgClamp; i++)
        {
            hcs.AddFrame();
        }     
    }

    public void GrabItem()
    {
        GameObject grabbedObject = GetGrabbedObject();
        // Returns with nothing changed when the hand holds nothing.
        if(!grabbedObject) return;

        StopAllCoroutines();
        GetComponent<Animator>().enabled = true;
        // Checks run in order and the first substring match wins, so a name like "hammer_base"
        // gets the "base" trigger; anything unmatched falls back to "pinch".
        if(grabbedObject.name.Contains("base"))
        {
            GetComponent<Animator>().SetTrigger("base");
        }
        else if(grabbedObject.name.Contains("topBack"))
        {
            GetComponent<Animator>().SetTrigger("topBack");
        }
        else if(grabbedObject.name.Contains("wdriver") || grabbedObject.name.Contains("JustThe"))
        {
            SetScrewdriver();
        }
        else if(grabbedObject.name.Contains("seeger_plier"))
        {
            SetSeegerPlier();
        }
        else if(grabbedObject.name.Contains("hammer"))
        {
            SetAnimFist();
        }
        else
        {
            GetComponent<Animator>().SetTrigger("pinch");
        }

        GetComponent<HandCopy>().enabled = false;
        handRenderer.enabled = false;
        handSimpleCopy.SetActive(true);
        HandCopySimple hcs = handSimpleCopy.GetComponent<HandCopySimple>();
        for(int i = 0; i < hcs.AvgClamp; i++)
        {
            hcs.AddFrame();
        }
    }

    public void SetAllIdle()
    {
        // Finds every active HandAnimHelper in the scene, this one included.
        foreach(var helper in FindObjectsOfType<HandAnimHelper>())
        {
            helper.SetAnimIdle();
        }
    }

    private GameObject GetGrabbedObject()
    {
        // Needs a HackedHand on this object or a parent; without one this line throws.
        return GetComponentInParent<HackedHand>().currentAttachedObject;
    }
}
