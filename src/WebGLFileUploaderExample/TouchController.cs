/*
 * While the left mouse button is held and the pointer is not over UI, mouse movement rotates the
 * assigned Cube about its own axes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace WebGLFileUploaderExample
{
    public class TouchController : MonoBehaviour
    {

        public GameObject Cube;
        public float Speed = 0.1f;
        
        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButton(0))
            {

                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }

                // Axis delta times Speed times 80: a delta of 0.5 at Speed 0.1 turns 4 degrees
                // this frame, with horizontal motion inverted.
                float rotX = Input.GetAxis("Mouse Y") * Speed * 80;
                float rotY = -Input.GetAxis("Mouse X") * Speed * 80;
                float rotZ = 0.0f;
                Cube.transform.Rotate(rotX, rotY, rotZ, Space.Self);
            }
        }


    }
}
