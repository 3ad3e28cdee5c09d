// Stand-in for CurvedUI (outside package): the settings of a curved canvas. Nothing is bent or
// drawn here: the canvas is taken as flat, so canvas and curved positions are the canvas plane's.
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUISettings : MonoBehaviour
    {
        [SerializeField]
        private float ringFill = 1f;

        public float RingFill
        {
            get => ringFill;
            set => ringFill = Mathf.Clamp01(value);
        }

        /// <summary>
        /// Where the ray meets the canvas plane, in the canvas's local x and y; false if it misses.
        /// </summary>
        public bool RaycastToCanvasSpace(Ray ray, out Vector2 canvasPos)
        {
            canvasPos = Vector2.zero;
            Plane plane = new Plane(transform.forward, transform.position);
            if (!plane.Raycast(ray, out float enter))
            {
                return false;
            }
            Vector3 local = transform.InverseTransformPoint(ray.GetPoint(enter));
            canvasPos = new Vector2(local.x, local.y);
            return true;
        }

        /// <summary>
        /// World position of a canvas-local position.
        /// </summary>
        public Vector3 CanvasToCurvedCanvas(Vector3 pos)
        {
            return transform.TransformPoint(pos);
        }

        /// <summary>
        /// World normal of the canvas at a canvas-local position.
        /// </summary>
        public Vector3 CanvasToCurvedCanvasNormal(Vector3 pos)
        {
            return transform.forward;
        }
    }
}
