/*
 * Lets a UI element be dragged over curved canvases and moved onto another canvas that the pointer
 * ray hits. OnBeginDrag records the offset between the element and the pointer's canvas-space hit.
 * Each OnDrag casts a physics ray from the main camera and reparents the element if the hit canvas
 * is a different one. It then places the element at the new hit point plus the stored offset.
 * CurvedUIInputModule.ControlMethod picks the ray: mouse position, or screen centre for gaze.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CurvedUI
{
    public class CUI_DragBetweenCanvases : MonoBehaviour,IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Offset from the pointer hit to the element's local position. For example, an element at
        /// (100,50) grabbed at (80,40) stores (20,10); a later hit at (200,0) then places it at
        /// (220,10), so it doesn't jump to the pointer.
        /// </summary>
        Vector2 dragPoint;

        public void OnBeginDrag(PointerEventData data)
        {
            Debug.Log("OnBeginDrag");

            Vector2 pos = Vector2.zero;
            RaycastPosition(out pos);
            dragPoint = new Vector2(transform.localPosition.x, transform.localPosition.y) - pos;
        }

        public void OnDrag(PointerEventData data)
        {
            CurvedUISettings msets = GetComponentInParent<CurvedUISettings>();

            // Screen centre is the default for every control method except mouse; the gaze branch
            // below sets the same ray again.
            Ray ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
            if (CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.MOUSE)
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            else if (CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.GAZE)
                ray = Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));


            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {    
                CurvedUISettings raySettings = hit.collider.GetComponentInParent<CurvedUISettings>();

                Vector2 raycastPoint = Vector2.zero;
                // If the ray misses, or hits something outside any curved canvas, the element
                // stays where it was for this event.
                if (raySettings != null)
                {
                    // On a different canvas, each child CurvedUIVertexEffect is told to find its
                    // parent settings again, so it follows the new canvas's curve.
                    if (raySettings != msets)
                    {
                        transform.SetParent(raySettings.transform);
                        transform.ResetTransform();

                        foreach (var vertex in GetComponentsInChildren<CurvedUIVertexEffect>())
                            vertex.FindParentSettings(true);
                    }  

                    // The hit is converted into the current canvas's space, which is also the
                    // element's parent space after any reparenting.
                    raySettings.RaycastToCanvasSpace(ray, out raycastPoint);
                    (transform as RectTransform).localPosition = raycastPoint + dragPoint;
                }
            }
            
        }

        public void OnEndDrag(PointerEventData data)
        {
            Debug.Log("OnEndDrag");
        }

        /// <summary>
        /// For any method other than mouse or gaze, the position is zero, so dragPoint becomes the
        /// element's own local position.
        /// </summary>
        void RaycastPosition(out Vector2 newPos)
        {
            if (CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.MOUSE)
                GetComponentInParent<CurvedUISettings>().RaycastToCanvasSpace(Camera.main.ScreenPointToRay(Input.mousePosition), out newPos);
            else if (CurvedUIInputModule.ControlMethod == CurvedUIInputModule.CUIControlMethod.GAZE)
                GetComponentInParent<CurvedUISettings>().RaycastToCanvasSpace(Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f)), out newPos);
            else
                newPos = Vector2.zero;
        }
    }
}
