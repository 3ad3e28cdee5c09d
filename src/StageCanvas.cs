using UnityEngine;

/// <summary>
/// Singleton canvas that hides itself on its first frame.
/// </summary>
public class StageCanvas : GILES.pb_MonoBehaviourSingleton<StageCanvas>
{
    // Start is called before the first frame update
    void Start()
    {
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnDisable()
    {
        // Logs the name each time the canvas is disabled.
        Debug.Log(this.gameObject.name);
    }
}
