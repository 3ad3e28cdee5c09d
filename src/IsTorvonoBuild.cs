/*
 * Holds one inspector-assigned UnityEvent that this class itself never invokes.
 */
using UnityEngine;
using UnityEngine.Events;

public class IsTorvonoBuild : MonoBehaviour
{
    public UnityEvent isTorvonoBuild;
}
