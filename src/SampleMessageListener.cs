/*
 * Logs connection success or loss and ignores incoming message bytes.
 */
using UnityEngine;

public class SampleMessageListener : MonoBehaviour {

private void OnMessageArrived(byte[] msg) {}

private void OnConnectionEvent(bool success) {
    if (success)
        Debug.Log("Connection established");
    else
        Debug.Log("Connection attempt failed or disconnection detected");
}
}
