using System;
using UnityEngine;

/// <summary>
/// Switches between hand sets: when a hand touches one of the trigger zones, the hand set of that
/// zone is shown and the others are hidden.
/// </summary>
public class HandSwitcher : MonoBehaviour
{
    public static HandSwitcher instance;

    /// <summary>Zone i shows handSets[i].</summary>
    public TriggerRemoteEvent[] zones;
    public GameObject[] handSets;

    private void Awake()
    {
        instance = this;
    }

    public void HandSwitcher_Triggered(TriggerRemoteEvent sender, Collider other)
    {
        // Only hands switch; other objects entering a zone are ignored.
        if (!other.GetComponentInParent<HackedHand>())
            return;

        int index = Array.IndexOf(zones, sender);
        if (index < 0)
            return;

        for (int i = 0; i < handSets.Length; i++)
            handSets[i].SetActive(i == index);
    }
}
