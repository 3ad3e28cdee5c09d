using GILES;
using UnityEngine;

/// <summary>
/// The loading overlay. While loading, the timeout counts down and hides the overlay when it runs
/// out, so a load that never reports its end does not block the screen for good.
/// </summary>
public class LoadingManager : pb_MonoBehaviourSingleton<LoadingManager>
{
    [SerializeField]
    GameObject loadingWindow;
    [SerializeField]
    float defaultTimeout = 30f;

    public bool isLoading;
    /// <summary>
    /// Set while the level's own files load at start; cleared when they are in.
    /// </summary>
    public bool MainLoading;
    /// <summary>
    /// Seconds left before the overlay is hidden anyway; long loads add to it.
    /// </summary>
    public float timeout;

    public void SetLoading()
    {
        isLoading = true;
        timeout = defaultTimeout;
    }

    public void ShowWindow()
    {
        if (loadingWindow)
            loadingWindow.SetActive(true);
    }

    /// <summary>
    /// Ends the loading state and hides the overlay; timedOut tells that the timeout ended it.
    /// </summary>
    public void HideWindow(bool timedOut)
    {
        if (timedOut)
            Debug.LogWarning("Loading timed out");
        isLoading = false;
        if (loadingWindow)
            loadingWindow.SetActive(false);
    }

    void Update()
    {
        if (!isLoading)
            return;
        timeout -= Time.deltaTime;
        if (timeout <= 0)
            HideWindow(true);
    }
}
