using UnityEngine;

/// <summary>
/// The surface that mirrors the desktop in VR: its size and the margins of the screen area it
/// shows, used to turn a pointer hit into a screen position.
/// </summary>
public class ScreneCapture : MonoBehaviour
{
    public float xWidth;
    public float yWidth;
    public int LeftCorr;
    public int RightCorr;
    public int TopCorr;
    public int BottomCorr;
}
