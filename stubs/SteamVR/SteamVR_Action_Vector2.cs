// Stand-in for the SteamVR plugin (outside package): a two-axis action (touchpad). No touchpad is
// here, so the axis is zero.
using UnityEngine;

namespace Valve.VR
{
    public class SteamVR_Action_Vector2 : SteamVR_Action
    {
        public SteamVR_Action_Vector2(string name) : base(name)
        {
        }

        public Vector2 GetAxis(SteamVR_Input_Sources inputSource)
        {
            return Vector2.zero;
        }
    }
}
