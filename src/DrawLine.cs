using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag handle of a node's output connector: dragging draws a new link from it, and releasing it
/// over an input (tagged ACTION_INPUT, named by its id) connects the two; anywhere else the link
/// is dropped.
/// </summary>
public class DrawLine : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public void OnBeginDrag(PointerEventData eventData)
    {
        Controller.Instance.StartConnection(name, GetComponentInParent<ActionObject>().name);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Controller.Instance.DragConnection(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Transform target = eventData.pointerCurrentRaycast.gameObject ? eventData.pointerCurrentRaycast.gameObject.transform : null;
        // The pointer may be over a child of the input, such as its image.
        while (target && !target.CompareTag("ACTION_INPUT"))
        {
            target = target.parent;
        }

        if (target)
        {
            Controller.Instance.EndConnection(target.name, target.GetComponentInParent<ActionObject>().name);
        }
        else
        {
            Controller.Instance.EndConnection();
        }
    }
}
