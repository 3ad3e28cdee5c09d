/*
 * Extends the SteamVR Throwable so grabbing can be switched off by disabling the component: hover
 * begin, hover update and the base attach logic are skipped while disabled. It records its spawn
 * pose so it can be put back when it falls below y = -10 or on request, and fires DelayedOnPickUp
 * a set time after each pickup. The last hand that grabbed it is kept in savedHand, which the
 * force drop and attach methods reuse. Before attaching, the left-hand offset is swapped in per
 * hand. Size checks measure the bounds once and cache the answer.
 */
using System;
using System.Collections;
using Valve.VR.InteractionSystem;
using System.Collections.Generic;
using JetBrains.Annotations;
using NaughtyAttributes;
using GILES;
using UnityEngine;
using UnityEngine.Events;
using Valve.VR;
using Debug = UnityEngine.Debug;

public class ThrowableCanDisable : Throwable
{
	/// <summary>
	/// Seconds between onPickUp and DelayedOnPickUp.
	/// </summary>
	public float delayEventSeconds = 1f;

	/// <summary>
	/// Used instead of the original attachmentOffset when the hand's name contains "Left"; the
	/// original is kept in backupAttachmentOffset by Start.
	/// </summary>
	public Transform attachmentOffsetLeft;

	private Transform backupAttachmentOffset;

	[ReadOnly]
	[SerializeField]
	private Vector3 startPos;

	private Quaternion startRot;

	public Vector3 localOffset = Vector3.zero;
	[SerializeField]
	internal Hand savedHand;

	public UnityEvent DelayedOnPickUp;

	/// <summary>
	/// When true, ForceDrop disables this component and DelayedEnable turns it back on 0.6 s later
	/// unless actionOver is set.
	/// </summary>
	public bool autoDisableEnableOnDrop = false;

	/// <summary>
	/// Polled in HandHoverUpdate; while held in the hovering hand it calls ForceDrop.
	/// </summary>
	public SteamVR_Action_Boolean forceDropWithController;
	/// <summary>
	/// Stamped with Time.time on every hover update that reaches the base logic, not only at the
	/// moment of attaching.
	/// </summary>
	[HideInInspector]
	public float pickedUpTime;

	public Vector3 handRotate;

	/// <summary>
	/// Set only by the null-hand (gaze) hover path.
	/// </summary>
	internal bool hoveringRN = false;

	/// <summary>
	/// True while DelayedPickupEvent is waiting; OnDisable uses it to decide whether to fire the
	/// event itself.
	/// </summary>
	private bool isInDelayedAction;
	private Coroutine delayedPickup;

	protected override void Awake()
	{
		base.Awake();
		startPos = transform.position;
		startRot = transform.rotation;
	}
	
	protected void Start()
	{
		backupAttachmentOffset = attachmentOffset;
		// The pose is captured again here, so a move made between Awake and Start becomes the
		// reset pose.
		startPos = transform.position;
		startRot = transform.rotation;
		// onPickUp is created if missing so the listener below can always be added.
		if (onPickUp == null)
		{
			onPickUp = new UnityEvent();
		}
		onPickUp.AddListener(DelayedPickup);
		// Volume of the first child MeshRenderer's world bounds; e.g. 0.07 × 0.07 × 0.07 =
		// 0.000343 m³ is under 0.0004 and gets SnapOnAttach. Without a renderer the volume stays
		// 0, so snapping is added as well.
		float volume = 0f;
		if (GetComponentInChildren<MeshRenderer>())
		{
			Vector3 size = GetComponentInChildren<MeshRenderer>().bounds.size;
			volume = size.x * size.y * size.z;
		}
		if (volume < 0.0004f)
		{
			attachmentFlags |= Hand.AttachmentFlags.SnapOnAttach;
		}

		originalParent = transform.parent;
	}

	public bool IsAttachedToHand()
	{
		return interactable.attachedToHand;
	}

	private void Update()
	{
		if (transform.position.y < -10f)
		{
			ResetPosition();
		}
	}

	/// <summary>
	/// Attaches this object to a HackedHand that holds nothing and whose attachment point is within
	/// 5 cm.
	/// </summary>
	private void SmallPickupHelper()
	{
		Hand[] hands = Player.instance.hands;
		foreach (Hand item in hands)
		{
			if (item is HackedHand hackedHand)
			{
				if (hackedHand.objectAttachmentPoint && !hackedHand.currentAttachedObject && Vector3.Distance(hackedHand.objectAttachmentPoint.position, transform.position) < 0.05f)
				{
					hackedHand.AttachObject(base.gameObject, GrabTypes.Grip, Hand.defaultAttachmentFlags);
					Debug.Log("SmallPickupHelper: Helped picking up: " + base.name);
				}
			}
		}
	}

	private bool savedIsSmall;
	private bool savedIsThin;
	private bool isSmall;
	private bool isThin;

	/// <summary>
	/// Computed once: true if the largest bounds axis is under 5 cm; savedIsSmall freezes the
	/// answer, so later scaling is not seen.
	/// </summary>
	public bool IsSmall()
	{
		if (savedIsSmall)
		{
			return isSmall;
		}

		if (Macro.LargestAxis(Macro.GetBounds(gameObject).size) < 0.05f)
		{
			isSmall = true;
		}

		savedIsSmall = true;
		return isSmall;
	}

	/// <summary>
	/// Same caching as IsSmall, but true when the smallest bounds axis is under 6 cm.
	/// </summary>
	public bool IsThin()
	{
		if (savedIsThin)
		{
			return isThin;
		}

		if (Macro.SmallestAxis(Macro.GetBounds(gameObject).size) < 0.06f)
		{
			isThin = true;
		}

		savedIsThin = true;
		return isThin;
	}

	internal Transform originalParent;

	/// <summary>
	/// When set, DelayedEnable leaves the component disabled.
	/// </summary>
	internal bool actionOver = false;

	/// <summary>
	/// Puts the object back at its start pose shifted by the scene's
	/// ControllerToIris.lateRepositionOffset, which this expects to exist. If gravity was on, it is
	/// turned off and the body made kinematic so the object stays where it is put. onItemReseted
	/// runs unless silent, and is cleared either way, so a registered callback runs at most once.
	/// </summary>
	[Button()]
	public void ResetPosition(bool silent = false)
	{
		Rigidbody body = GetComponent<Rigidbody>();
		bool isKinematic = body.isKinematic;
		body.isKinematic = true;
		body.isKinematic = false;
		transform.position = startPos;
		transform.rotation = startRot;

		ControllerToIris myControllerToIris = FindObjectOfType<ControllerToIris>();
		body.isKinematic = isKinematic;
		transform.position -= myControllerToIris.lateRepositionOffset;

		if (body.useGravity)
		{
			body.useGravity = false;
			body.isKinematic = true;
		}

		if (!silent)
		{
			onItemReseted?.Invoke();
		}
		onItemReseted = null;
	}

	internal bool wrong = false;

	/// <summary>
	/// Listener added to onPickUp in Start; delayedPickup keeps the handle so OnDisable can stop
	/// the wait.
	/// </summary>
	private void DelayedPickup()
	{
		delayedPickup = StartCoroutine(DelayedPickupEvent());
	}

	private IEnumerator DelayedPickupEvent()
	{
		isInDelayedAction = true;
		yield return new WaitForSeconds(delayEventSeconds);
		DelayedOnPickUp?.Invoke();
		isInDelayedAction = false;
	}

	/// <summary>
	/// If the object is disabled mid-delay, the pending event is fired here instead of by the
	/// coroutine, which is stopped, so it is neither lost nor fired twice.
	/// </summary>
	private void OnDisable()
	{
		if (isInDelayedAction)
		{
			StopCoroutine(delayedPickup);
			isInDelayedAction = false;
			DelayedOnPickUp?.Invoke();
		}
	}

	/// <summary>
	/// savedHand is updated even while disabled, so the force methods still know the last hand.
	/// </summary>
	protected override void OnAttachedToHand(Hand hand)
	{
		savedHand = hand;
		if (enabled)
		{
			base.OnAttachedToHand(hand);
		}
	}

	/// <summary>
	/// A null hand routes hover through the gaze path in OnHandHoverBegin.
	/// </summary>
	[Button()]
	public void ForceHoverBegin()
	{
		OnHandHoverBegin(null);
	}

	[Button()]
	public void ForceHoverEnd()
	{
		OnHandHoverEnd(null);
	}

	protected override void OnHandHoverBegin(Hand hand)
	{
		if (enabled)
		{
			// Null means gaze: the hover message is sent to the interactable with
			// GazePickupHelper's htRight as argument.
			if (hand == null)
			{
				interactable.SendMessage("OnHandHoverBegin", GazePickupHelper.instance.htRight, SendMessageOptions.DontRequireReceiver);
				hoveringRN = true;
			}
			else 
			{	
				base.OnHandHoverBegin(hand);
			}
		}
	}

	protected override void OnHandHoverEnd(Hand hand)
	{
		// Not gated by enabled, so a hover can still be ended after the component is disabled.
		if (hand == null)
		{
			interactable.SendMessage("OnHandHoverEnd", GazePickupHelper.instance.htRight, SendMessageOptions.DontRequireReceiver);
			hoveringRN = false;
		}
		else
		{
			base.OnHandHoverEnd(hand);
		}
	}

	/// <summary>
	/// Compares the preview hand root for this offset holder (left variant for the left hand) with
	/// the real hand's deep "Root" child; within 5 cm counts as in position. Any other hand type
	/// returns false.
	/// </summary>
	private bool IsInPos(Hand hand, OffsetHolder oh)
	{
		if (hand.handType == SteamVR_Input_Sources.RightHand)
		{
			return Vector3.Distance(PreviewHand.Instance.GetHandRootPos(oh, false), Macro.FindDeepChild(hand.transform, "Root").position) <= 0.05f;
		}
		if (hand.handType == SteamVR_Input_Sources.LeftHand)
		{
			return Vector3.Distance(PreviewHand.Instance.GetHandRootPos(oh, true), Macro.FindDeepChild(hand.transform, "Root").position) <= 0.05f;
		}

		return false;
	}

	protected override void HandHoverUpdate(Hand hand)
	{
		if (enabled)
		{
			// Two-hand items need both hands posed; until then the base hover logic, and so
			// grabbing, is skipped and only the force-drop action is checked.
			if (GetComponent<TwoHandGrab>() != null)
			{
				OffsetHolder oh = GetComponent<OffsetHolder>();
				if (!IsInPos(hand, oh) || !IsInPos(hand.otherHand, oh))
				{
					if (forceDropWithController != null && forceDropWithController.GetState(hand.handType))
					{
						ForceDrop();
					}
					return;
				}
			}

			// The offset is picked before the base update, which is where attaching can happen.
			attachmentOffset = hand.name.Contains("Left") ? attachmentOffsetLeft : backupAttachmentOffset;
			pickedUpTime = Time.time;
			base.HandHoverUpdate(hand);
			if (forceDropWithController != null && forceDropWithController.GetState(hand.handType))
			{
				ForceDrop();
			}
		}
	}
	
	/// <summary>
	/// Returns the last attaching hand; ForceDrop does not clear it.
	/// </summary>
	[CanBeNull]
	public Hand GetHand()
	{
		return savedHand;
	}

	[Button()]
	public void ForceDrop()
	{
		ForceDrop(false);
	}

	/// <summary>
	/// Detaches from savedHand; any exception from detaching or starting coroutines is swallowed.
	/// With returnToStart the object eases back home via Lerp.
	/// </summary>
	public void ForceDrop(bool returnToStart = false)
	{
		if (savedHand)
		{
			try
			{
				savedHand.DetachObject(base.gameObject, true);
				if (autoDisableEnableOnDrop)
				{
					enabled = false;
					StartCoroutine(DelayedEnable());
				}

				if (returnToStart)
				{
					StartCoroutine(Lerp());
				}
			}
			catch (Exception)
			{
			}
		}
	}

	public void ForceAttach()
	{
		if (savedHand)
		{
			try
			{
				// Reselects the per-hand offset, as HandHoverUpdate does, before attaching.
				attachmentOffset = savedHand.name.Contains("Left") ? attachmentOffsetLeft : backupAttachmentOffset;
				savedHand.AttachObject(base.gameObject, GrabTypes.Grip, Hand.defaultAttachmentFlags, attachmentOffset);
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// Falls back to the first HackedHand found when no hand is saved, and uses the current
	/// attachmentOffset without reselecting it.
	/// </summary>
	public void ForcePickup()
	{
		Hand hand = (savedHand ? savedHand : FindObjectOfType<HackedHand>());
		hand.AttachObject(base.gameObject, GrabTypes.Grip, Hand.defaultAttachmentFlags, attachmentOffset);
	}

	public void ForcePickupLeft()
	{
		foreach (HackedHand item in FindObjectsOfType<HackedHand>())
		{
			if (item.handType == SteamVR_Input_Sources.LeftHand)
			{
				item.AttachObject(base.gameObject, GrabTypes.Grip, Hand.defaultAttachmentFlags, attachmentOffset);
				break;
			}
		}
	}

	/// <summary>
	/// Eases toward the start pose minus lateRepositionOffset for about 0.5 s. Each frame lerps
	/// from the current pose with t = time / 0.5, e.g. 0.25 s gives t = 0.5. The last step pushes t
	/// past 1, which Lerp clamps, so the object ends exactly on target.
	/// </summary>
	private IEnumerator Lerp()
	{
		float time = 0f;
		Vector3 devOffset = Vector3.zero;
		ControllerToIris myControllerToIris = FindObjectOfType<ControllerToIris>();
		devOffset -= myControllerToIris.lateRepositionOffset;
		while (time <= 0.5f)
		{
			time += Time.deltaTime;

			transform.position = Vector3.Lerp(transform.position, startPos + devOffset, time / 0.5f);
			transform.rotation = Quaternion.Lerp(transform.rotation, startRot, time / 0.5f);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Re-enables after 0.6 s and clears wrong, unless actionOver was set meanwhile.
	/// </summary>
	private IEnumerator DelayedEnable()
	{
		yield return new WaitForSeconds(0.6f);
		wrong = false;
		if (!actionOver)
		{
			enabled = true;
		}

		yield return null;
	}

	/// <summary>
	/// One-shot callback invoked and then cleared by ResetPosition.
	/// </summary>
	internal Action onItemReseted = null;
}
