using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Makes a node draggable on the stage and selectable: dragging moves it with its links, and
/// dropping it on a free collector slot puts it there. A click without a drag selects the node
/// (an Outline marks it) and previews the course up to it.
/// </summary>
public class MouseDragBehaviour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    bool dragged;

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragged = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position += (Vector3)eventData.delta;
        LineDrawer.Instance.ReDraw(name);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GameObject over = eventData.pointerCurrentRaycast.gameObject;
        DropArea area = over ? over.GetComponentInParent<DropArea>() : null;
        if (area && !area.GetComponent<Reserved>())
        {
            area.Drop(this);
            area.gameObject.AddComponent<Reserved>();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The click that ends a drag is not a selection.
        if (dragged)
        {
            dragged = false;
            return;
        }

        if (!GetComponent<Outline>())
        {
            gameObject.AddComponent<Outline>();
        }
        Controller.Instance.ClickedOn(name);
    }
}
