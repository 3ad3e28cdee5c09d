/*
 * A dwell selector. While the selector object is inside this trigger, HandLoader's alpha rises by
 * 0.01 per frame, and it falls by the same step after the object leaves. From empty that takes
 * about 100 frames. When the alpha reaches 1, onSelected fires and the HUD canvas, hidden at
 * Start, is shown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrackerHandPicker : MonoBehaviour
{
    public GameObject selector;
    public GameObject hudCanvas;
    public Image HandLoader;
    public UnityEvent onSelected;
    bool selecting;

    void Start()
    {
        hudCanvas.SetActive(false);
    }

    void Update()
    {
        if(!selecting)
        {
            Color c1 = HandLoader.color;
            c1.a -= 0.01f;
            c1.a = Mathf.Max(0, c1.a);
            HandLoader.color = c1;
            return;
        }
        Color c = HandLoader.color;
        c.a += 0.01f;
        c.a = Mathf.Min(1, c.a);
        HandLoader.color = c;
        if(c.a >= 1f){onSelected?.Invoke(); hudCanvas.SetActive(true);}
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject == selector)
        {
            selecting = false;
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == selector)
        {
            selecting = true;
        }
    }
    [NaughtyAttributes.Button]
    void Select()
    {
        onSelected?.Invoke();
        hudCanvas.SetActive(true);
    }
}
