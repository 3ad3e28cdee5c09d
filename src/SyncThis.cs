using UnityEngine;

/// <summary>
/// Marks an object whose transform WebSocketDemo sends to the server.
/// </summary>
public class SyncThis : MonoBehaviour
{
}
