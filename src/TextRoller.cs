using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one character per frame, cycling through codes 0–255.
/// </summary>
[RequireComponent(typeof(Text))]
public class TextRoller : MonoBehaviour
{
    Text t;
    byte c = 0;
    void Start()
    {
        t = GetComponent<Text>();
    }
    void Update()
    {
        t.text = "" + (char)c;
        // The byte wraps from 255 back to 0.
        c += 1;
    }
}
