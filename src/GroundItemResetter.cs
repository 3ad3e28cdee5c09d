/*
 * Resets loose throwable objects that touch this trigger. Outside editor mode, the enter, stay and
 * exit callbacks each add an unheld object that has both components to a shared list. A coroutine,
 * started on enable, flushes that list every half second, resetting each entry still not held
 * before clearing it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR.InteractionSystem;
using GILES;

public class GroundItemResetter : MonoBehaviour
{
	private void OnEnable()
	{
		StartCoroutine(SlowUpdate());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private List<ThrowableCanDisable> tcds = new List<ThrowableCanDisable>();
	private IEnumerator SlowUpdate()
	{
		while (true)
		{
			yield return new WaitForSeconds(.5f);
			foreach (var t in tcds)
			{
				// The hand check is repeated because an object can be grabbed after being listed,
				// and the bool test skips objects destroyed since then.
				if (t && t.interactable.attachedToHand == null)
					t.ResetPosition(false);
			}
			// After clearing, an object is reset again only if a trigger callback lists it during
			// the next interval.
			tcds.Clear();
		}
	}
	private void OnTriggerEnter(Collider other)
	{
		if (SavedUser.instance.isEditor)
			return;
		var interactable = other.GetComponentInParent<Interactable>();
		var tcd = other.GetComponentInParent<ThrowableCanDisable>();
		if (interactable && tcd)
		{
			if (interactable.attachedToHand != null)
				return;

			if (!tcds.Contains(tcd))
				tcds.Add(tcd);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (SavedUser.instance.isEditor)
			return;
		var interactable = other.GetComponentInParent<Interactable>();
		var tcd = other.GetComponentInParent<ThrowableCanDisable>();
		if (interactable && tcd)
		{
			if (interactable.attachedToHand != null)
				return;

			if (!tcds.Contains(tcd))
				tcds.Add(tcd);
		}
	}
	private void OnTriggerStay(Collider other)
	{
		if (SavedUser.instance.isEditor)
			return;
		var interactable = other.GetComponentInParent<Interactable>();
		var tcd = other.GetComponentInParent<ThrowableCanDisable>();
		if (interactable && tcd)
		{
			if (interactable.attachedToHand != null)
				return;

			if (!tcds.Contains(tcd))
				tcds.Add(tcd);
		}
	}
}
