/*
 * Denies every drop onto this object by clearing permission.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDraggedCancel : MonoBehaviour
{

    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        desc.permission = false;
    }
}
