using UnityEngine;
using UnityEngine.EventSystems;

namespace GILES
{
    /// <summary>
    /// The handle that moves the selection: with the Position tool, a left-button drag that starts
    /// off the UI moves the selected objects in the camera's view plane.
    /// </summary>
    public class pb_SelectionHandle : pb_MonoBehaviourSingleton<pb_SelectionHandle>
    {
        private Tool tool = Tool.Position;
        private bool dragging;
        private Vector3 lastMousePosition;

        public void SetTool(Tool tool)
        {
            this.tool = tool;
            dragging = false;
        }

        /// <summary>
        /// True while the handle is being dragged.
        /// </summary>
        public bool InUse()
        {
            return dragging;
        }

        private void Update()
        {
            GameObject active = pb_Selection.activeGameObject;
            Camera cam = Camera.main;

            if (tool == Tool.None || active == null || cam == null || !Input.GetMouseButton(0))
            {
                dragging = false;
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                dragging = EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject();
                lastMousePosition = Input.mousePosition;
                return;
            }

            if (!dragging)
                return;

            // The mouse's move, taken at the depth of the active object, moves every selected one.
            float depth = cam.WorldToScreenPoint(active.transform.position).z;
            Vector3 from = cam.ScreenToWorldPoint(new Vector3(lastMousePosition.x, lastMousePosition.y, depth));
            Vector3 to = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, depth));
            lastMousePosition = Input.mousePosition;

            foreach (GameObject go in pb_Selection.gameObjects)
                go.transform.position += to - from;
        }
    }
}
