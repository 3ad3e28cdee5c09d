/*
 * Turns a held wrench into a ratchet driven by hand motion. StartMoving records the holding hand's
 * attachment point, drops the wrench, disables its pickup and reparents it under the helper pivot.
 * A frame later Update starts rotating helper to face helper2, which is pulled toward the hand but
 * kept in a plane. Positive yaw change adds up until neededScrewInAngle is reached; then
 * StopMoving undoes the parenting, resets and reattaches the wrench, and screwedIn fires.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(ThrowableCanDisable))]
public class TorqueWrench : MonoBehaviour
{
	public GameObject helper;
	public GameObject helper2;

	public Vector3 helper2Axis = Vector3.forward;
	
	public GameObject FollowObject;

	/// <summary>
	/// Set by whichever wrench runs Start last; the subclasses hide it with their own static.
	/// </summary>
	public static TorqueWrench instance;

	public bool isInUse;

	/// <summary>
	/// Total degrees of forward turning needed to finish.
	/// </summary>
	public float neededScrewInAngle = 360;
	
	[HideInInspector]
	public UnityEvent screwedIn = new UnityEvent();

	internal AudioSource audio;

	private bool moving;

	private float currentAngle;
	
	public void Start()
	{
		instance = this;
		audio = GetComponent<AudioSource>();
	}

	public void AttachSocket(GameObject socket)
	{
		// Parents the socket under the helper pivot and then sets a fixed local pose on it.
		socket.transform.SetParent(helper.transform, false);
		socket.transform.localPosition = new Vector3(0f, 0.0074f, 0f);
		socket.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
	}

	[Button()]
	public void StartMoving(){
		if (moving)
		{
			return;
		}
		isInUse = true;
		currentAngle = 0f;
		// Expects savedHand to be a HackedHand with an attachment point.
		FollowObject = GetComponent<ThrowableCanDisable>().savedHand.GetComponent<HackedHand>().objectAttachmentPoint.gameObject;
		GetComponent<ThrowableCanDisable>().ForceDrop();
		GetComponent<ThrowableCanDisable>().enabled = false;
		// The swap moves helper up to the wrench's parent and hangs the wrench under it;
		// StopMoving reverses both steps.
		helper.transform.SetParent(transform.parent);
		transform.SetParent(helper.transform);
		// moving only turns true a frame later, so Update skips the frame of the reparenting.
		StartCoroutine(LateStartMoving());
	}

	/// <summary>
	/// Skips the hand and drop steps, so FollowObject must already be set for Update to act.
	/// </summary>
	[Button()]
	internal void DebugStartMoving()
	{
		if (moving)
		{
			return;
		}
		isInUse = true;
		currentAngle = 0f;
		helper.transform.SetParent(transform.parent);
		transform.SetParent(helper.transform);
		StartCoroutine(LateStartMoving());
	}

	private System.Collections.IEnumerator LateStartMoving()
	{
		yield return null;
		moving = true;
	}

	/// <summary>
	/// The hand argument is ignored.
	/// </summary>
	public void StartMoving(GameObject hand)
	{
		StartMoving();
	}

	[Button()]
	public void StopMoving()
	{
		if (!moving)
		{
			return;
		}
		currentAngle = 0f;
		var pickup = GetComponent<ThrowableCanDisable>();
		pickup.enabled = true;
		transform.SetParent(helper.transform.parent);
		helper.transform.SetParent(transform);
		pickup.ResetPosition();
		pickup.ForceAttach();
		moving = false;
		FollowObject = null;
	}

	private void Update()
	{
		if (moving && FollowObject)
		{
			// helper2 is reset to 0.27874 along helper2Axis in its parent's space, moved at most
			// 0.2 m toward the hand, then flattened to local y = 0.
			helper2.transform.localPosition = helper2Axis * 0.27874f;
			helper2.transform.position = Vector3.MoveTowards(helper2.transform.position, FollowObject.transform.position, 0.2f);
			Vector3 localPosition = helper2.transform.localPosition;
			helper2.transform.localPosition = new Vector3(x: localPosition.x, y: 0, z: localPosition.z);
			// Delta is yaw before minus after: 30 then 20 gives +10, which is counted; a negative
			// delta plays the sound. Going from 355 to 5 gives +350, over 180, so that frame is
			// skipped.
			Vector3 eulerAngles = ConvertQuant2Euler(helper.transform.localRotation);
			helper.transform.LookAt(helper2.transform, helper.transform.up);
			Vector3 moveDelta = eulerAngles - ConvertQuant2Euler(helper.transform.localRotation);
			
			if (moveDelta.z < -0.01f && !audio.isPlaying){
				audio.Play();
			}

			if (moveDelta.z > 0.01f)
			{
				if (moveDelta.z > 180)
				{
					Debug.Log("!!!!! moveDelta.z > 180  : " + moveDelta.z);
					return;
				}
				currentAngle += moveDelta.z;
				if (currentAngle >= neededScrewInAngle)
				{
					StopMoving();
					screwedIn.Invoke();
					isInUse = false;
				}
			}
		}
	}

	/// <summary>
	/// Computes three angles from the quaternion, mapping each from (-180, 180] onto [0, 360): -90
	/// becomes 270. Exactly 0 matches neither branch and stays 0 from the array's default.
	/// </summary>
	public static Vector3 ConvertQuant2Euler(Quaternion quaternion)
	{
		float radians;
		float[] degrees = new float[3];
		float[] wrapped = new float[3];
		radians = Mathf.Atan2(2f * quaternion.x * quaternion.w + 2f * quaternion.y * quaternion.z, 1f - 2f * quaternion.x * quaternion.x - 2f * quaternion.z * quaternion.z);
		degrees[0] = radians * 180f / Mathf.PI;
		if (degrees[0] < 0f)
		{
			wrapped[0] = 180f + (180f + degrees[0]);
		}
		if (degrees[0] > 0f)
		{
			wrapped[0] = degrees[0];
		}
		
		radians = Mathf.Asin(2f * quaternion.x * quaternion.y + 2f * quaternion.z * quaternion.w);
		degrees[1] = radians * 180f / Mathf.PI;
		if (degrees[1] < 0f)
		{
			wrapped[1] = 180f + (180f + degrees[1]);
		}
		if (degrees[1] > 0f)
		{
			wrapped[1] = degrees[1];
		}
		radians = Mathf.Atan2(2f * quaternion.y * quaternion.w + 2f * quaternion.x * quaternion.z, 1f - 2f * quaternion.y * quaternion.y - 2f * quaternion.z * quaternion.z);
		degrees[2] = radians * 180f / Mathf.PI;
		if (degrees[2] < 0f)
		{
			wrapped[2] = 180f + (180f + degrees[2]);
		}
		if (degrees[2] > 0f)
		{
			wrapped[2] = degrees[2];
		}
		return new Vector3(wrapped[0], wrapped[1], wrapped[2]);
	}
}
