// Stand-in for HTC SRWorks (outside package): the pass-through camera rig; its left camera is set
// by the scene that builds the rig. No camera image is read.
using UnityEngine;

namespace Vive.Plugin.SR
{
    public class ViveSR_DualCameraRig : MonoBehaviour
    {
        public static ViveSR_DualCameraRig Instance { get; private set; }

        public Camera DualCameraLeft;

        private void Awake()
        {
            Instance = this;
        }
    }
}
