// Stand-in for the SteamVR Interaction System (outside package): the VR player rig and its hands
// (set by the scene that builds the rig).
using UnityEngine;

namespace Valve.VR.InteractionSystem
{
    public class Player : MonoBehaviour
    {
        private static Player _instance;

        public Hand[] hands = new Hand[0];

        /// <summary>
        /// The rig in the scene, looked up again once the last one is gone.
        /// </summary>
        public static Player instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType<Player>();
                }
                return _instance;
            }
        }
    }
}
