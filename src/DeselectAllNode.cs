/*
 * Treats a click on this element as deselect-all by destroying the Outline on every
 * MouseDragBehaviour object, unless a drag began since the last click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DeselectAllNode : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
{
    /// <summary>
    /// Set when a drag begins; the next click only clears it and does not deselect.
    /// </summary>
    bool dragged = false;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (this.dragged)
        {
            this.dragged = false;
        }
        else
        {
            foreach (MouseDragBehaviour x in FindObjectsOfType<MouseDragBehaviour>())
            {
                // Only the Outline component is removed, and the objects themselves stay in the
                // scene.
                Destroy(x.GetComponent<Outline>());
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        this.dragged = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
