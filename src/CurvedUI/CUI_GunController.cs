using UnityEngine;

namespace CurvedUI
{
    /// <summary>
    /// Drives CurvedUI with a ray along this object's forward axis and stretches a laser beam to
    /// match.
    /// </summary>
    public class CUI_GunController : MonoBehaviour
    {
        [SerializeField]
        CurvedUISettings ControlledCanvas;

        [SerializeField]
        Transform LaserBeamTransform;
          
        void Update () {

            //Cast ray representing the gun beam
            Ray ray = new Ray(transform.position, transform.forward);

            // Overwrite curved UI raycast method to use custom ray
            if (ControlledCanvas)
            {
                // Doing this setups the ray itself. No need to call it in every frame if only one gun is controlling the UI.
                CurvedUIInputModule.CustomControllerRay = ray;              
            }

            //Find hit distance
            RaycastHit hit;
            // 10000 is the beam length when nothing counts as hit.
            float dist = 10000;
            if (Physics.Raycast(ray, out hit, dist))
            {
                int cnt = 0;
                // A hit shortens the beam only if its CurvedUIRaycaster reports a Graphic under
                // the pointer whose depth is not -1.
                if(hit.transform.GetComponent<CurvedUIRaycaster>() != null)
                    cnt = hit.transform.GetComponent<CurvedUIRaycaster>().GetObjectsUnderPointer().FindAll(x => { return x.GetComponent<UnityEngine.UI.Graphic>() != null && x.GetComponent<UnityEngine.UI.Graphic>().depth != -1; }).Count;     
                dist = cnt == 0 ? 10000 : Vector3.Distance(hit.point, transform.position);
            }
                

            // Apply 'shooting' beam effect.
            LaserBeamTransform.localScale = LaserBeamTransform.localScale.ModifyZ(dist);
            // Z scale is the beam length. X and Y set its thickness: 0.75 while the left mouse
            // button is held, otherwise 0.2.
            if (Input.GetMouseButton(0))
                LaserBeamTransform.localScale = LaserBeamTransform.localScale.ModifyX(0.75f).ModifyY(0.75f);
            else
                LaserBeamTransform.localScale = LaserBeamTransform.localScale.ModifyX(0.2f).ModifyY(0.2f);

        }          
    }  
}
