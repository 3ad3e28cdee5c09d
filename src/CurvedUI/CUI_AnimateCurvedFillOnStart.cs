/*
 * Drives a CurvedUISettings ring fill and a child Text label from elapsed game time, looking both
 * components up again on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI
{
    public class CUI_AnimateCurvedFillOnStart : MonoBehaviour
    {
        void Update()
        {
            CurvedUISettings curvedUI = GetComponent<CurvedUISettings>();
            Text buttonText = GetComponentInChildren<Text>();

            // Before 1.5 s the fill flickers between 0 and 0.15 with Perlin noise. Until 2.5 s it
            // then climbs by 3 per second, clamped to 1, so it is full within about 0.3 s. After
            // 2.5 s neither branch runs, and the last fill and label stay as they are.
            if (Time.time < 1.50f)
            {
                curvedUI.RingFill = Mathf.PerlinNoise(Time.time * 30.23234f, Time.time * 30.2313f) * 0.15f;
                buttonText.text = "Accesing Mainframe...";
            }
            else if (Time.time < 2.50f)
            {
                curvedUI.RingFill = Mathf.Clamp(curvedUI.RingFill + Time.deltaTime * 3f, 0, 1);
                buttonText.text = "Mainframe Active";
            }
        }
    }
}
