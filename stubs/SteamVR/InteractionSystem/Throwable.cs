// Stand-in for the SteamVR Interaction System (outside package): an object a hand picks up when a
// grab starts while the hand hovers it. No throw physics are run here.
using UnityEngine;
using UnityEngine.Events;

namespace Valve.VR.InteractionSystem
{
    [RequireComponent(typeof(Interactable))]
    public class Throwable : MonoBehaviour
    {
        public Hand.AttachmentFlags attachmentFlags = Hand.AttachmentFlags.ParentToHand | Hand.AttachmentFlags.DetachFromOtherHand;

        public Transform attachmentOffset;

        public UnityEvent onPickUp;

        [HideInInspector]
        public Interactable interactable;

        protected virtual void Awake()
        {
            interactable = GetComponent<Interactable>();
        }

        protected virtual void OnHandHoverBegin(Hand hand)
        {
        }

        protected virtual void OnHandHoverEnd(Hand hand)
        {
        }

        protected virtual void HandHoverUpdate(Hand hand)
        {
            GrabTypes startingGrabType = hand.GetGrabStarting();
            if (startingGrabType != GrabTypes.None)
            {
                hand.AttachObject(gameObject, startingGrabType, attachmentFlags, attachmentOffset);
            }
        }

        protected virtual void OnAttachedToHand(Hand hand)
        {
            onPickUp?.Invoke();
        }
    }
}
