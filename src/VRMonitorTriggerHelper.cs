/*
 * Forwards each trigger entry to VRMonitorPopupManager, which decides whether it counts as a
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VRMonitorTriggerHelper : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        VRMonitorPopupManager.instance.TriggerCallback(other);
    }
}
