using UnityEngine;

namespace GILES
{
    /// <summary>
    /// Helpers for the editor's view camera (the main camera).
    /// </summary>
    public static class pb_SceneCamera
    {
        /// <summary>
        /// Moves the camera along its view direction so that it looks at the point from the given
        /// distance.
        /// </summary>
        public static void Focus(Vector3 target, float distance)
        {
            Camera cam = Camera.main;
            if (cam == null)
                return;

            cam.transform.position = target - cam.transform.forward * distance;
        }
    }
}
