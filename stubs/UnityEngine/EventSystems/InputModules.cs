// Stand-in for the Unity engine: input modules. The standalone module reads the left mouse button
// and position from the host-set Input state and sends enter/exit, down/up/click (a second click
// within 0.3 s counts up clickCount) and drag/drop events.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        public EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        PointerEventData m_Pointer;
        GameObject m_LastClicked;
        float m_ClickTime;

        public override void Process()
        {
            var p = m_Pointer ??= new PointerEventData(eventSystem);
            Vector2 pos = Input.mousePosition;
            p.delta = pos - p.position;
            p.position = pos;
            p.button = PointerEventData.InputButton.Left;
            var hits = new List<RaycastResult>();
            eventSystem.RaycastAll(p, hits);
            p.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default;
            GameObject go = p.pointerCurrentRaycast.gameObject;

            if (p.pointerEnter != go)
            {
                ExecuteEvents.ExecuteHierarchy(p.pointerEnter, p, ExecuteEvents.pointerExitHandler);
                p.pointerEnter = go;
                ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.pointerEnterHandler);
            }
            if (Input.GetMouseButtonDown(0))
            {
                GameObject press = ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.pointerDownHandler)
                    ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                GameObject select = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
                if (select != eventSystem.currentSelectedGameObject)
                    eventSystem.SetSelectedGameObject(select, p);
                p.pointerPress = press;
                p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            }
            // There is no drag threshold here, so any movement while the button is held begins a
            // drag; Unity waits until the pointer has moved past the event system's
            // pixelDragThreshold.
            if (p.pointerDrag != null && Input.GetMouseButton(0) && p.delta != Vector2.zero)
            {
                if (!p.dragging)
                {
                    ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                    p.dragging = true;
                }
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
            }
            if (Input.GetMouseButtonUp(0))
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                if (p.pointerPress != null && p.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go))
                {
                    p.clickCount = p.pointerPress == m_LastClicked && Time.unscaledTime - m_ClickTime < 0.3f ? p.clickCount + 1 : 1;
                    m_LastClicked = p.pointerPress;
                    m_ClickTime = Time.unscaledTime;
                    ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
                }
                if (p.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.dropHandler);
                    ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
                }
                p.dragging = false;
                p.pointerPress = null;
                p.pointerDrag = null;
            }
        }
    }
}
