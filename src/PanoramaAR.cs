/*
 * Routes a toggle's boolean to one of two events: true fires onAr, false fires onPanorama.
 */
using UnityEngine;
using UnityEngine.Events;

public class PanoramaAR : MonoBehaviour
{
    public UnityEvent onAr;
    public UnityEvent onPanorama;

    public void OnValueChanged (bool value)
    {
        if (value)
        {
            onAr.Invoke();
        }
        else
        {
            onPanorama.Invoke();
        }
    }
}
