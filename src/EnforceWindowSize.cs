/*
 * Holds a minimum window size of X by Y from Start until destroyed.
 */
using UnityEngine;
public class EnforceWindowSize : MonoBehaviour
{
    public int X;
    public int Y;

    void Start()
    {
        MinimumWindowSize.Set(X, Y);
    }

    void OnDestroy()
    {
        MinimumWindowSize.Reset();
    }
}
