using System.Collections;
using GILES;
using UnityEngine;
using Valve.VR;
using Valve.VR.InteractionSystem;

/// <summary>
/// Holds an object with both hands: a helper placed midway between the hands becomes the object's
/// parent and tracks the hands.
/// </summary>
public class TwoHandGrab : MonoBehaviour
{
    private GameObject attachedGameObject;
    private GameObject helperGO;
    private GameObject leftHand;
    private GameObject rightHand;
    private Vector3 rightHandPos;
    private Vector3 leftHandPos;
    private OffsetHolder offsetHolder;
    private Transform OriginalParent;
    
    internal bool isRunning;

    internal bool stop = true;
    internal HandCopySkelet[] hands;

    
 
    // Start is called before the first frame update
    void Start()
    {
       hands = FindObjectsOfType<HandCopySkelet>();
        
    }

    // Update is called once per frame
    void Update()
    {
        // The carry follows the hands holding the object.
        if (rightHand)
        {
            rightHandPos = rightHand.transform.position;
            leftHandPos = leftHand.transform.position;
        }
    }

    /// <summary>
    /// The hand taking the object (ThrowableCanDisable lets it only with both hands at their poses)
    /// starts the carry with the other hand, from the object's parent before the hand took it.
    /// </summary>
    private void OnAttachedToHand(Hand hand)
    {
        bool left = hand.handType == SteamVR_Input_Sources.LeftHand;
        (leftHand, rightHand) = left ? (hand.gameObject, hand.otherHand.gameObject) : (hand.otherHand.gameObject, hand.gameObject);
        transform.SetParent(GetComponent<ThrowableCanDisable>().originalParent, true);
        StartCoroutine(GrabTheObject(GetComponent<OffsetHolder>()));
    }

    /// <summary>
    /// The hand letting go ends the carry.
    /// </summary>
    private void OnDetachedFromHand(Hand hand)
    {
        detachGO();
    }


    /// <summary>
    /// Restores the parent saved when the grab began and ends the tracking loop.
    /// </summary>
    public void detachGO()
    {
       attachedGameObject.transform.SetParent(OriginalParent);
        Destroy(helperGO);
        StopAllCoroutines();
        isRunning = false;
    }

    IEnumerator GrabTheObject(OffsetHolder holder)
    {
        if (helperGO != null)
        {
            Destroy(helperGO);
        }
        GameObject helper = new GameObject();
        helperGO = helper;

        attachedGameObject = holder.gameObject;
        OriginalParent = holder.transform.parent;

        helper.transform.SetParent(holder.transform);
        helper.transform.localPosition = Vector3.zero;
        helper.transform.localEulerAngles = Vector3.zero;
        
        var alreadyInGO = false;
       
        Vector3 meshSize = holder.GetComponentInChildren<MeshRenderer>().bounds.size;
       
        stop = true;
        while (stop)
        {
            isRunning = true;
            // The grab engages only when each hand is within 0.15 units of its offset point on the
            // object.
            if (Vector3.Distance(holder.transform.TransformPoint(holder.LeftOffset), leftHandPos) < 0.15 &&
                Vector3.Distance(holder.transform.TransformPoint(holder.Offset), rightHandPos) < 0.15)
            {
                Vector3 middlePoint = (leftHandPos + rightHandPos) / 2;

                if (!alreadyInGO)
                {
                    alreadyInGO = true;
                    helper.transform.position = middlePoint;
                    // The helper faces the right hand, and its up vector is the right hand's right
                    // axis with its component along the helper's forward removed, which keeps the
                    // roll tied to the hand.
                    helper.transform.LookAt(rightHandPos, Vector3.ProjectOnPlane(rightHand.transform.right, -helper.transform.forward));
                    helper.transform.SetParent(OriginalParent);
                    // A frame passes between reparenting the helper and resetting its scale, and
                    // another before the object is attached, so the object is not distorted by an
                    // inherited scale.
                    yield return null;
                    helper.transform.localScale = Vector3.one;
                    holder.transform.SetParent(helper.transform);
                    yield return null;
                }

                helper.transform.LookAt(rightHandPos, Vector3.ProjectOnPlane(rightHand.transform.right, -helper.transform.forward));
                // The middle point is in world space.
                helper.transform.position = middlePoint;
            }

            yield return null;
        }
    }

  
}
