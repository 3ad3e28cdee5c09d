/*
 * Passes trigger entries by any collider under a HackedHand to the TriggerAction set through
 * SetTAParent; other colliders are ignored.
 */
using NaughtyAttributes;
using UnityEngine;

public class TriggerActionHelper : MonoBehaviour
{
	[ReadOnly]
	[SerializeField]
	private TriggerAction ta;

	public void SetTAParent(TriggerAction ta)
	{
		this.ta = ta;
	}

	private void OnTriggerEnter(Collider other)
	{
		HackedHand hand = other.GetComponentInParent<HackedHand>();
		if (!hand)
		{
			return;
		}

		if (ta)
		{
			ta.TriggerNow();
		}
	}

	[Button()]
	private void DoTriggerNow()
	{
		ta.TriggerNow();
	}
}
