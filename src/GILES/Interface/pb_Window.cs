/*
 * A UI window that, when pressed, becomes the EventSystem's selected object and moves to the last
 * sibling slot, so it draws above its siblings.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GILES.Interface
{
    public class pb_Window : UIBehaviour, IPointerDownHandler
    {
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            transform.SetAsLastSibling();
        }
    }
}
