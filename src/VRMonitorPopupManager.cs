/*
 * Drives a monitor that shows exactly one of text, an image or a video at a time, and raises
 * onMonitorClicked when a hand collider touches it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = System.Object;
using RaycastHit = UnityEngine.RaycastHit;
using Ray = UnityEngine.Ray;
using IDropHandler = UnityEngine.EventSystems.IDropHandler;
using GILES;
using UnityEngine.Events;

public class VRMonitorPopupManager : pb_MonoBehaviourSingleton<VRMonitorPopupManager>
{
    public UnityEngine.Video.VideoPlayer vp;
    public Image image;
    public Text text;

    public UnityEvent onMonitorClicked;

    /// <summary>
    /// Fires only for colliders with a HackedHand component on themselves or a parent.
    /// </summary>
    public void TriggerCallback(Collider other)
    {
        if (other.gameObject.GetComponentInParent<HackedHand>())
        {
            this.onMonitorClicked.Invoke();
        }
    }

    public void ChangeMonitorText(string value)
    {
        this.text.text = value;
        // The text is toggled through its parent object, so the parent and the text's own
        // visibility come on together.
        this.text.transform.parent.gameObject.SetActive(true);
        this.vp.gameObject.SetActive(false);
        this.image.gameObject.SetActive(false);
    }

    public void ChangeMonitorImage(Sprite value)
    {
        this.text.transform.parent.gameObject.SetActive(false);
        this.vp.gameObject.SetActive(false);
        this.image.gameObject.SetActive(true);
        this.image.sprite = value;
    }

    public void ChangeMonitorVideo(VideoClip value)
    {
        this.text.transform.parent.gameObject.SetActive(false);
        this.vp.gameObject.SetActive(true);
        this.image.gameObject.SetActive(false);
        this.vp.clip = value;
    }
}
