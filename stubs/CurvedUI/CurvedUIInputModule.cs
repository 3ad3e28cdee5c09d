// Stand-in for CurvedUI (outside package): how the pointer of curved canvases is controlled; the
// custom controller ray and button are set by the scripts that drive it.
using UnityEngine;

namespace CurvedUI
{
    public static class CurvedUIInputModule
    {
        public enum CUIControlMethod
        {
            MOUSE,
            GAZE,
            // The ray that scripts set as CustomControllerRay.
            CUSTOM_RAY
        }

        public static CUIControlMethod ControlMethod { get; set; }

        /// <summary>Setting the ray makes the canvases use it.</summary>
        public static Ray CustomControllerRay
        {
            get => customControllerRay;
            set { customControllerRay = value; ControlMethod = CUIControlMethod.CUSTOM_RAY; }
        }

        private static Ray customControllerRay;

        public static bool CustomControllerButtonState { get; set; }
    }
}
