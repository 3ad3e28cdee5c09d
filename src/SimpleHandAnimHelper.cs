/*
 * Drives hand poses through Animator triggers, and NaughtyAttributes exposes each method as an
 * inspector button. Each pose method except idle first stops running coroutines, so a pending idle
 * shutdown cannot disable the animator after the new pose starts.
 */
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SimpleHandAnimHelper : MonoBehaviour
{
   [Button]
   public void SetAnimPinch()
   {
      StopAllCoroutines();
      GetComponent<Animator>().enabled = true;
      GetComponent<Animator>().SetTrigger("pinch");
   }
   [Button]
   public void SetAnimFist()
   {
      StopAllCoroutines();
      GetComponent<Animator>().enabled = true;
      GetComponent<Animator>().SetTrigger("fist");
   }
   [Button]
   public void SetAnimIdle()
   {
      GetComponent<Animator>().SetTrigger("idle");
      StartCoroutine(DelayedAnimOff());
   }

   /// <summary>
   /// Turns the animator on and sets idle again, then after 0.6 seconds disables the animator,
   /// which leaves the hand held in its current pose.
   /// </summary>
   private IEnumerator DelayedAnimOff()
   {
      GetComponent<Animator>().enabled = true;
      GetComponent<Animator>().SetTrigger("idle");
      yield return new WaitForSeconds(0.6f);
      GetComponent<Animator>().enabled = false;
   }

   [Button]
   public void SetScrewdriver()
   {
      StopAllCoroutines();
      GetComponent<Animator>().enabled = true;
      GetComponent<Animator>().SetTrigger("screwdriver");
   }

   [Button]
   public void SetSeegerPlier()
   {
      StopAllCoroutines();
      GetComponent<Animator>().enabled = true;
      GetComponent<Animator>().SetTrigger("seegerPlier");
   }
}
