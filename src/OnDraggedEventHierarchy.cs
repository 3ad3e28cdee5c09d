/*
 * Reparents scene objects when one hierarchy entry is dropped onto another. Each entry's
 * ReferenceSaver points to its scene object. When the destination cell has no ReferenceSaver, the
 * object moves to the scene root. The hierarchy view is then rebuilt.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDraggedEventHierarchy : MonoBehaviour
{

    void OnSimpleDragAndDropEvent(DragAndDropCell.DropEventDescriptor desc)
    {
        // An item without a ReferenceSaver is refused and nothing is reparented.
        if (!desc.item.GetComponent<ReferenceSaver>())
        { 
            desc.permission = false;
            return;
        }     

        desc.item.GetComponent<ReferenceSaver>().Reference.transform.SetParent(
            desc.destinationCell.GetComponent<ReferenceSaver>() ? 
            desc.destinationCell.GetComponent<ReferenceSaver>().Reference.transform : 
            GILES.pb_MonoBehaviourSingleton<GILES.pb_Scene>.instance.transform);
        desc.permission = false;
        GILES.pb_MonoBehaviourSingleton<GILES.Interface.pb_Hierarchy>.instance.RebuildInspector();
    }
}
