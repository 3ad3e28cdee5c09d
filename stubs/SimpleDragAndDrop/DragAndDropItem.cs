// Stand-in for Simple Drag and Drop (outside package): an item that can be dragged between cells.
// Being a drag handler makes it the pointer's pointerDrag object; the cell it is dropped on does
// the move. Nothing follows the pointer while dragging, as nothing is drawn.
using UnityEngine;
using UnityEngine.EventSystems;

public class DragAndDropItem : MonoBehaviour, IDragHandler
{
    public void OnDrag(PointerEventData eventData)
    {
    }
}
