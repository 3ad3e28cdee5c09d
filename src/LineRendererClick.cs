/*
 * Receives UI pointer clicks on its object; the handler takes no action.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LineRendererClick : MonoBehaviour,IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
