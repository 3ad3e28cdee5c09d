// Stand-in for the SteamVR Interaction System (outside package): a VR hand. No controller is
// tracked: the host places the hand, sets what it hovers and presses the grab actions. Attaching
// parents the object to the hand and sends it OnAttachedToHand; detaching sends
// OnDetachedFromHand. An object is let go when the grab that took it goes up on this hand.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR.InteractionSystem
{
    public class Hand : MonoBehaviour
    {
        [Flags]
        public enum AttachmentFlags
        {
            SnapOnAttach = 1,
            DetachFromOtherHand = 2,
            ParentToHand = 4
        }

        public const AttachmentFlags defaultAttachmentFlags = AttachmentFlags.ParentToHand | AttachmentFlags.DetachFromOtherHand | AttachmentFlags.SnapOnAttach;

        public Hand otherHand;

        public SteamVR_Input_Sources handType;

        public Transform objectAttachmentPoint;

        private readonly List<GameObject> attachedObjects = new List<GameObject>();
        private readonly List<Transform> originalParents = new List<Transform>();
        private readonly List<GrabTypes> grabTypes = new List<GrabTypes>();
        private Interactable hovering;

        /// <summary>
        /// The last object attached that is still held.
        /// </summary>
        public GameObject currentAttachedObject
        {
            get
            {
                for (int i = attachedObjects.Count - 1; i >= 0; i--)
                {
                    if (attachedObjects[i])
                    {
                        return attachedObjects[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Set by the host in place of the hand's proximity test; sends OnHandHoverEnd to the old
        /// object and OnHandHoverBegin to the new one.
        /// </summary>
        public Interactable hoveringInteractable
        {
            get => hovering;
            set
            {
                if (hovering == value)
                {
                    return;
                }
                Interactable old = hovering;
                hovering = value;
                if (old)
                {
                    old.SendMessage("OnHandHoverEnd", this, SendMessageOptions.DontRequireReceiver);
                }
                if (value)
                {
                    value.SendMessage("OnHandHoverBegin", this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>
        /// Held objects whose grab went up this frame are let go. While the hand holds nothing, the
        /// hovered object gets HandHoverUpdate every frame.
        /// </summary>
        protected virtual void Update()
        {
            for (int i = attachedObjects.Count - 1; i >= 0; i--)
            {
                if (GrabEnded(grabTypes[i]))
                {
                    DetachObject(attachedObjects[i]);
                }
            }
            if (hovering && !currentAttachedObject)
            {
                hovering.SendMessage("HandHoverUpdate", this, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// The grab whose action went down this frame on this hand's source.
        /// </summary>
        public GrabTypes GetGrabStarting()
        {
            if (SteamVR_Actions._default.GrabPinch.GetStateDown(handType))
            {
                return GrabTypes.Pinch;
            }
            if (SteamVR_Actions._default.GrabGrip.GetStateDown(handType))
            {
                return GrabTypes.Grip;
            }
            return GrabTypes.None;
        }

        private bool GrabEnded(GrabTypes grab)
        {
            return grab == GrabTypes.Pinch ? SteamVR_Actions._default.GrabPinch.GetStateUp(handType)
                : grab == GrabTypes.Grip && SteamVR_Actions._default.GrabGrip.GetStateUp(handType);
        }

        /// <summary>
        /// With SnapOnAttach the object is moved so that attachmentOffset (or the object itself)
        /// lies on the attachment point.
        /// </summary>
        public void AttachObject(GameObject objectToAttach, GrabTypes grabbedWithType, AttachmentFlags flags = defaultAttachmentFlags, Transform attachmentOffset = null)
        {
            if ((flags & AttachmentFlags.DetachFromOtherHand) != 0 && otherHand)
            {
                otherHand.DetachObject(objectToAttach);
            }
            int index = attachedObjects.IndexOf(objectToAttach);
            if (index >= 0)
            {
                attachedObjects.RemoveAt(index);
                originalParents.RemoveAt(index);
                grabTypes.RemoveAt(index);
            }

            Transform point = objectAttachmentPoint ? objectAttachmentPoint : transform;
            Transform target = objectToAttach.transform;
            originalParents.Add(target.parent);
            attachedObjects.Add(objectToAttach);
            grabTypes.Add(grabbedWithType);
            if ((flags & AttachmentFlags.ParentToHand) != 0)
            {
                target.SetParent(point, true);
            }
            if ((flags & AttachmentFlags.SnapOnAttach) != 0)
            {
                if (attachmentOffset)
                {
                    // Turn so the offset's rotation meets the point's, then shift its position onto it.
                    Quaternion offsetInObject = Quaternion.Inverse(target.rotation) * attachmentOffset.rotation;
                    target.rotation = point.rotation * Quaternion.Inverse(offsetInObject);
                    target.position += point.position - attachmentOffset.position;
                }
                else
                {
                    target.rotation = point.rotation;
                    target.position = point.position;
                }
            }
            objectToAttach.SendMessage("OnAttachedToHand", this, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Does nothing for an object this hand does not hold. A held object that was parented to
        /// the hand goes back to its old parent, or to the root.
        /// </summary>
        public void DetachObject(GameObject objectToDetach, bool restoreOriginalParent = true)
        {
            int index = attachedObjects.IndexOf(objectToDetach);
            if (index < 0)
            {
                return;
            }
            Transform originalParent = originalParents[index];
            attachedObjects.RemoveAt(index);
            originalParents.RemoveAt(index);
            grabTypes.RemoveAt(index);
            if (!objectToDetach)
            {
                return;
            }
            Transform target = objectToDetach.transform;
            if (target.parent && target.parent == (objectAttachmentPoint ? objectAttachmentPoint : transform))
            {
                target.SetParent(restoreOriginalParent ? originalParent : null, true);
            }
            objectToDetach.SendMessage("OnDetachedFromHand", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
