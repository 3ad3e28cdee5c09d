/*
 * Declares event types that pass a Color, or three floats, to listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color> {}
public class HSVChangedEvent : UnityEvent<float, float, float> {}
