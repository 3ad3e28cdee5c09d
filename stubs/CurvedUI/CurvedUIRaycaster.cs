// Stand-in for CurvedUI (outside package): the raycaster of a curved canvas, taken as flat. It finds
// the canvas's graphics that the pointer's ray (of the input module's control method) passes through.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI
{
    public class CurvedUIRaycaster : MonoBehaviour
    {
        public List<GameObject> GetObjectsUnderPointer()
        {
            CurvedUIInputModule.CUIControlMethod method = CurvedUIInputModule.ControlMethod;
            Ray ray = method == CurvedUIInputModule.CUIControlMethod.CUSTOM_RAY
                ? CurvedUIInputModule.CustomControllerRay
                : Camera.main.ScreenPointToRay(method == CurvedUIInputModule.CUIControlMethod.MOUSE
                    ? Input.mousePosition
                    : new Vector3(Screen.width / 2f, Screen.height / 2f));
            return GetComponentsInChildren<Graphic>().Where(g => g.raycastTarget && g.isActiveAndEnabled && Under(g.rectTransform, ray))
                .Select(g => g.gameObject).ToList();
        }

        private static bool Under(RectTransform rect, Ray ray)
        {
            return new Plane(rect.forward, rect.position).Raycast(ray, out float enter)
                && rect.rect.Contains(rect.InverseTransformPoint(ray.GetPoint(enter)));
        }
    }
}
