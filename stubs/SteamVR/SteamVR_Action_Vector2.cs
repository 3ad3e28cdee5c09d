// Stand-in for the SteamVR plugin (outside package): a two-axis action (touchpad). No device is
// read: the axis is what the host set on each source.
using UnityEngine;

namespace Valve.VR
{
    public class SteamVR_Action_Vector2 : SteamVR_Action
    {
        private readonly Vector2[] axis = new Vector2[3];

        /// <summary>
        /// The host's reset of the engine also lets the touchpad go.
        /// </summary>
        public SteamVR_Action_Vector2(string name) : base(name)
        {
            EngineLoop.OnReset += () => System.Array.Clear(axis);
        }

        /// <summary>
        /// The host's part: the touch position on one source.
        /// </summary>
        public void SetAxis(SteamVR_Input_Sources source, Vector2 value)
        {
            axis[(int)source] = value;
        }

        /// <summary>
        /// Any reads the first source touched.
        /// </summary>
        public Vector2 GetAxis(SteamVR_Input_Sources inputSource)
        {
            if (inputSource != SteamVR_Input_Sources.Any)
                return axis[(int)inputSource];
            foreach (Vector2 value in axis)
                if (value != Vector2.zero)
                    return value;
            return Vector2.zero;
        }
    }
}
