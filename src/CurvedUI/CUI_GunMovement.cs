using UnityEngine;

namespace CurvedUI
{
    public class CUI_GunMovement : MonoBehaviour
    {
        [SerializeField]
        CurvedUISettings mySettings;

        [SerializeField]
        Transform pivot;

        Vector3 lastMouse;

        [SerializeField]
        float sensitivity = 0.1f;
            
        void Start(){
            // Starting from the current cursor keeps the first frame's delta from being the whole
            // cursor position.
            lastMouse = Input.mousePosition;
        }
            
        void Update()
        {
            // A 50 px move to the right at 0.1 sensitivity yaws the pivot 5 degrees. Moving the
            // mouse up pitches it up.
            Vector3 d = (Input.mousePosition - lastMouse);
            lastMouse = Input.mousePosition;
            pivot.localEulerAngles += new Vector3(-d.y, d.x, 0)*sensitivity;          

            // Using this method it is easy to overwrite CurvedUIInputModule to use different ray from what you passed in RaycastTo~() methods.
            CurvedUIInputModule.CustomControllerRay = new Ray(transform.position, transform.forward);

            // Set correct input state if you want to use button. This is much simpler and more efficient way for controlling the UI than using touches() as you would in normal Unity UI.
            CurvedUIInputModule.CustomControllerButtonState = Input.GetButton("Fire1");
         }          
    }  
}
