using UnityEngine;
using UnityEngine.UI;

public class ColorPickerTester : MonoBehaviour
{
    public Renderer renderer;

    public ColorPicker picker;
    public Color Color = Color.red;
    // Start is called before the first frame update
    void Start()
    {
        // Every picker change is copied both to the material and to the Color field.
        picker.onValueChanged.AddListener(color => {
            renderer.material.color = color;

            Color = color;
		});

        // The material starts with the picker's colour, and then the picker is set to the Color
        // field.
        renderer.material.color = picker.CurrentColor;
		picker.CurrentColor = Color;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
