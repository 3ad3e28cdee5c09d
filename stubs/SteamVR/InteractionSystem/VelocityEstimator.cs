// Stand-in for the SteamVR Interaction System (outside package): estimates a held object's speed
// for throwing; nothing here reads it, so it only marks the object.
using UnityEngine;

namespace Valve.VR.InteractionSystem
{
    public class VelocityEstimator : MonoBehaviour
    {
    }
}
