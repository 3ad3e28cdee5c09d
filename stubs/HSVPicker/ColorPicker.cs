// Stand-in for the HSV colour picker (outside package): holds the picked colour and raises
// onValueChanged whenever it is set. No picker UI is drawn.
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    [SerializeField]
    private Color currentColor = Color.white;

    public ColorChangedEvent onValueChanged = new ColorChangedEvent();

    public Color CurrentColor
    {
        get => currentColor;
        set
        {
            currentColor = value;
            onValueChanged.Invoke(value);
        }
    }
}
