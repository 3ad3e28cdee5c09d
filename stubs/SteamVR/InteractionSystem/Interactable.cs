// Stand-in for the SteamVR Interaction System (outside package): marks an object hands can hold
// and knows the hand holding it, from the attach/detach messages the hand sends.
using UnityEngine;

namespace Valve.VR.InteractionSystem
{
    public class Interactable : MonoBehaviour
    {
        [HideInInspector]
        public Hand attachedToHand;

        private void OnAttachedToHand(Hand hand)
        {
            attachedToHand = hand;
        }

        private void OnDetachedFromHand(Hand hand)
        {
            if (attachedToHand == hand)
            {
                attachedToHand = null;
            }
        }
    }
}
