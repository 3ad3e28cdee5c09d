/*
 * Passes every trigger entry on this object, with the entering collider, to the shared
 * HandSwitcher instance.
 */
using GILES.Interface;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WebSocketSharp;
public class TriggerRemoteEvent : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        HandSwitcher.instance.HandSwitcher_Triggered(this,other);
    }
}
