using System.Collections;
using GILES;
using UnityEngine;

/// <summary>
/// In the course scene: takes the course handed over from the menu and, once the asset browser
/// has loaded the course's files, builds the level (the course graph comes with it). Keeps the
/// course for replays.
/// </summary>
public class LevelEditorOnLoaded : MonoBehaviour
{
    public static LevelEditorOnLoaded instance;

    public string lastLoadedName;
    public string lastLoadedJson;

    private void Awake()
    {
        instance = this;
    }

    private IEnumerator Start()
    {
        StartStageOnLoad stage = FindObjectOfType<StartStageOnLoad>();
        if (!stage)
            yield break;

        // One frame, so the asset browser has started loading the files; the level's objects are
        // made from them.
        yield return null;
        while (LoadingManager.instance.isLoading)
            yield return null;

        lastLoadedName = stage.levelName;
        lastLoadedJson = stage.stageJson;
        pb_Scene.instance.currentLevelName = lastLoadedName;
        pb_Scene.LoadLevel(lastLoadedJson, true);
        // Used up: a later open from the menu brings a new one.
        Destroy(stage.gameObject);
    }

    /// <summary>
    /// A start node that cannot run removes itself and calls this: the first other start node that
    /// has its inputs and outputs is played instead.
    /// </summary>
    public void HotFixForStartWithMoreStartActions()
    {
        foreach (StartAction start in FindObjectsOfType<StartAction>())
        {
            if (start.inPuts != null && start.outPuts != null)
            {
                start.Play();
                return;
            }
        }
    }
}
