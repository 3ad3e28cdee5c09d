/*
 * Each frame shows the next character code in the Text; the byte counter wraps from 255 back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextRoller : MonoBehaviour
{
    Text label;
    byte code = 0;
    void Start()
    {
        label = GetComponent<Text>();
    }
    void Update()
    {
        label.text = "" + (char)code;
        code += 1;
    }
}
