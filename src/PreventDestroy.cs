using UnityEngine;

/// <summary>
/// Keeps its object across scene loads; leaving the editor destroys it by hand.
/// </summary>
public class PreventDestroy : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
