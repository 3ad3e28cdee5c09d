// Stand-in for the SteamVR plugin (outside package): marks the object that follows a tracked
// device. No device is tracked here; the index is only kept.
using UnityEngine;

namespace Valve.VR
{
    public class SteamVR_TrackedObject : MonoBehaviour
    {
        public enum EIndex
        {
            None = -1
        }

        public EIndex index;
    }
}
