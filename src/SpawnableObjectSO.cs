using UnityEngine;

/// <summary>
/// Asset type for the objects that can be spawned over the websocket sync; WebSocketDemo imports it.
/// </summary>
public class SpawnableObjectSO : ScriptableObject
{
}
