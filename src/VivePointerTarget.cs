/*
 * Lets a pointer click an object by firing its inspector-assigned onPointerClick event.
 */
using GILES;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VivePointerTarget : MonoBehaviour
{
    public UnityEvent onPointerClick;

    public void OnPointerClick()
    {
        onPointerClick.Invoke();
    }

}
