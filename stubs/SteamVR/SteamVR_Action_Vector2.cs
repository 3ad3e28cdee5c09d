// Stand-in for the SteamVR plugin (outside package): a two-axis action (touchpad); reports the
// axis the host set per source.
using UnityEngine;

namespace Valve.VR
{
    public class SteamVR_Action_Vector2 : SteamVR_Action
    {
        private readonly Vector2[] axis = new Vector2[3];

        public SteamVR_Action_Vector2(string name) : base(name)
        {
        }

        /// <summary>
        /// The host's part: sets the axis of one source.
        /// </summary>
        public void SetAxis(SteamVR_Input_Sources source, Vector2 value)
        {
            axis[(int)source] = value;
        }

        /// <summary>
        /// Any gives the first source whose axis is not zero.
        /// </summary>
        public Vector2 GetAxis(SteamVR_Input_Sources inputSource)
        {
            if (inputSource != SteamVR_Input_Sources.Any)
            {
                return axis[(int)inputSource];
            }
            foreach (Vector2 value in axis)
            {
                if (value != Vector2.zero)
                {
                    return value;
                }
            }
            return Vector2.zero;
        }
    }
}
