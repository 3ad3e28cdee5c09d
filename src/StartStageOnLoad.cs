using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries the course to open from the menu into the course scene: its name, its JSON and the
/// files it needs. Its object is kept across the scene load.
/// </summary>
public class StartStageOnLoad : MonoBehaviour
{
    public string levelName;
    public string stageJson;
    /// <summary>File names the course uses; null loads every file in StreamingAssets.</summary>
    public List<string> filesToLoad;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
