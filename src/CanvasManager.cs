using GILES;
using UnityEngine;

/// <summary>
/// Switches between the editor's main canvas and the canvases that replace it for a while, such as
/// the model editor's.
/// </summary>
public class CanvasManager : pb_MonoBehaviourSingleton<CanvasManager>
{
    [SerializeField]
    GameObject mainCanvas;
    [SerializeField]
    GameObject[] otherCanvases;

    public void SwitchToMain()
    {
        foreach (GameObject canvas in otherCanvases)
            canvas.SetActive(false);
        mainCanvas.SetActive(true);
    }
}
