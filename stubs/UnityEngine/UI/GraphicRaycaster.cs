// Stand-in for the Unity engine: the graphic raycaster. It hits the canvas's graphics whose rect
// holds the screen point (front-most first); canvas groups that do not block raycasts let it through.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity, which walks the canvas's registered graphics, sorts hits by draw depth and
    /// honours blocking objects and reversed graphics, this stub tests every Graphic below the
    /// canvas by rect and canvas groups only. It reports each hit's depth as its hierarchy index.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        Canvas canvas => GetComponent<Canvas>();

        public override Camera eventCamera =>
            canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera != null ? canvas.worldCamera : Camera.main;

        public override int sortOrderPriority =>
            canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                        continue;
                    if (!g.blocksRaycasts)
                        return false;
                    if (g.ignoreParentGroups)
                        return true;
                }
            return true;
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            canvas.FitScreen();
            Camera cam = eventCamera;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled || !BlocksRaycasts(g.transform)
                    || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
                    continue;
                float distance = cam != null ? Vector3.Dot(g.transform.position - cam.transform.position, cam.transform.forward) : 0f;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    distance = distance,
                    depth = i,
                    sortingOrder = canvas.sortingOrder
                });
            }
        }
    }
}
