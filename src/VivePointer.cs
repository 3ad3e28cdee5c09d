/*
 * Casts a ray along the hand's forward axis each frame. It draws a line and reticle only when the
 * hit object has a VivePointerTarget, and it stores the hit in hitVC for ViveController. A grip
 * press on a target clicks it directly. Hit points are averaged over a sliding window of ten, in
 * the local space of the hit object's first child. The average is then mapped to screen pixels
 * using ScreneCapture's edge corrections, and the system mouse moves when the hit object is a
 * capture surface.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Valve.VR;
using Valve.VR.InteractionSystem;

[RequireComponent(typeof(Hand))]
public class VivePointer: MonoBehaviour
{

    public LineRenderer line;
    public float maxDistance;
    public LayerMask mask;

    public float defaultLength = 3f;

    /// <summary>
    /// Called on each frame a target is hit, with the hit point and whether the hit object's layer
    /// is in mask.
    /// </summary>
    public UnityEngine.Events.UnityAction<Vector3, bool> OnPointerUpdate;
    GameObject currentObject;

    public EventSystem eventSystem;
    public StandaloneInputModule inputModule;
    public ReticleVive reticleVive;

    public GameObject RawImage;

    /// <summary>
    /// Screen pixel coordinates of the averaged hit, recomputed every frame once ten samples have
    /// been collected.
    /// </summary>
    internal int xPosScreen;
    internal int yPosScreen;



    Queue<Vector3> hitQueue;
    int hitCount;
    Vector3 avgHitPoint;
    Vector3 transformedHitPoint;
    /// <summary>
    /// Holds the last raycast that hit anything; after a miss it still holds the previous hit.
    /// </summary>
    internal RaycastHit hitVC;

    public void Start()
    {
        // Without a line renderer the component disables itself, so Update never runs.
        if (!line)
        {
            this.enabled = false;
            return;
        }

        line.positionCount = 2;
        line.enabled = false;
        hitQueue = new Queue<Vector3>();
        hitCount = 0;
    }

    public void Update()
    {
        RaycastHit hit;
        if (!Physics.Raycast(transform.position, transform.forward, out hit, maxDistance, mask))
        {
            if (!line)
            {
                return;
            }

            line.enabled = false;
            line.gameObject.SetActive(false);
            reticleVive.GetComponent<SpriteRenderer>().enabled = false;
            return;
        }




        hitVC = hit;


        if (hit.collider.gameObject.GetComponent<VivePointerTarget>())
        {
            line.enabled = true;
            line.gameObject.SetActive(true);
            reticleVive.GetComponent<SpriteRenderer>().enabled = true;
            reticleVive.GetComponent<SpriteRenderer>().gameObject.SetActive(true);

            line.SetPosition(0, transform.position);
            line.SetPosition(1, hit.point);






            if(SteamVR_Actions._default.GrabGrip.GetStateDown(SteamVR_Input_Sources.Any))
            {
                hit.collider.gameObject.GetComponent<VivePointerTarget>().OnPointerClick();
            } 


            currentObject = hit.collider.gameObject;
            UpdatePointerStatus(hit.point);

            // Samples are stored relative to the hit object's first child, so the average follows
            // the surface if it moves; the hit object needs a child.
            hitQueue.Enqueue(hit.transform.GetChild(0).InverseTransformPoint(hit.point));
            hitCount++;
            // Once ten samples exist, the mean is taken and the oldest sample is dropped, leaving
            // nine, so each later frame averages the newest ten.
            if (hitQueue.Count == 10)
            {
                Vector3 avg = new Vector3();

                foreach (var point in hitQueue)
                {
                    avg += point;
                }
                avg /= hitQueue.Count;
                avgHitPoint = avg;

                while (hitQueue.Count == 10)
                {

                    hitQueue.Dequeue();

                }

                int xWidth = (int)RawImage.GetComponent<ScreneCapture>().xWidth;
                float yWidth = RawImage.GetComponent<ScreneCapture>().yWidth;
                float xPos = avgHitPoint.x / RawImage.GetComponent<RectTransform>().sizeDelta.x;
                float xCorrec = (hit.transform.InverseTransformPoint(avgHitPoint).x / xWidth);
                float yPos = avgHitPoint.y / RawImage.GetComponent<RectTransform>().sizeDelta.y;
                // The fraction is spread over the width between the corrections. With width 1920,
                // LeftCorr 100, RightCorr 20 and xPos 0.5, the result is 0.5 × 1800 + 100 = 1000.
                xPosScreen = (int)((xPos) * (Screen.width - RawImage.GetComponent<ScreneCapture>().LeftCorr - RawImage.GetComponent<ScreneCapture>().RightCorr)) + RawImage.GetComponent<ScreneCapture>().LeftCorr;

                // Y is inverted within the corrected height. With height 1080, TopCorr and
                // BottomCorr both 40 and yPos 0.25, the result is 1000 − 250 + 40 = 790.
                yPosScreen = Screen.height - RawImage.GetComponent<ScreneCapture>().TopCorr - RawImage.GetComponent<ScreneCapture>().BottomCorr - (int)(yPos * (Screen.height - RawImage.GetComponent<ScreneCapture>().TopCorr - RawImage.GetComponent<ScreneCapture>().BottomCorr)) + RawImage.GetComponent<ScreneCapture>().TopCorr;
                if (hit.collider.gameObject.GetComponent<ScreneCapture>())
                {
                    MouseEvent.MoveMouse(xPosScreen, yPosScreen);
                }


            }
        }
        else
        {
            // A hit on anything else hides them as a miss does.
            line.enabled = false;
            line.gameObject.SetActive(false);
            reticleVive.GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    void UpdatePointerStatus(Vector3 hitPoint)
    {
        bool bHit = false;
        if (currentObject != null)
        {
            // ORing the layer's bit into mask leaves it unchanged only if the bit was already set.
            // For example, layer 5 with mask 0b100000 gives true.
            bHit = (mask.value == (mask.value | (1 << currentObject.layer)));
        }
        if (OnPointerUpdate != null)
        {
            OnPointerUpdate(hitPoint, bHit);
        }
    }
}
