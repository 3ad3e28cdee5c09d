/*
 * Each frame, puts this object on its canvas's curved surface at the point matching its parent's
 * position. It turns the object to face along the curve's normal there, using the parent's up
 * direction as up.
 */
using UnityEngine;

namespace CurvedUI
{
    public class CUI_OrientOnCurvedSpace : MonoBehaviour
    {
        public CurvedUISettings mySettings;

        void Awake(){
            mySettings = GetComponentInParent<CurvedUISettings>();
        }
        void Update()
        {
            var localPos = mySettings.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.parent.position);
            transform.position = mySettings.CanvasToCurvedCanvas(localPos);
            transform.rotation = Quaternion.LookRotation(mySettings.CanvasToCurvedCanvasNormal(transform.parent.localPosition), transform.parent.up);
        }

    }
}
