using System.Collections.Generic;
using System.IO;
using GILES.Interface;
using GILES.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The menu's course opener: hands the course to a StartStageOnLoad kept across the load, then
/// loads the course scene (index 1).
/// </summary>
public class MenuLoadScene : MonoBehaviour
{
    public pb_FileDialog dialogPrefab;

    public void Open(string path)
    {
        HandOver(path);
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Hands the tutorial over like a course; a TutorialInjector then loads the course scene and
    /// plays the tutorial's intro there.
    /// </summary>
    public static void OpenTutorial(string path)
    {
        HandOver(path);
        new GameObject("TutorialInjector").AddComponent<TutorialInjector>();
    }

    /// <summary>
    /// The course's name, its JSON and the names of the files its scene objects come from (read
    /// from the scene part, the first object of the file, as the asset browser reads environments).
    /// The run is recorded under the file's name, as the course list and the statistics name it.
    /// </summary>
    private static StartStageOnLoad HandOver(string path)
    {
        string json = File.ReadAllText(path);
        List<string> files = new List<string>();
        pb_SceneNode root = JsonConvert.DeserializeObject<pb_SceneNode>(json.Remove(Macro.FindClosingBracketIndex(json, '{', '}') + 1).Remove(0, 1), pb_Serialization.ConverterSettings);
        Macro.GetAllPossibleFileName(root, ref files);

        StartStageOnLoad start = new GameObject("loader").AddComponent<StartStageOnLoad>();
        start.levelName = Path.GetFileNameWithoutExtension(path);
        SavedUser.instance.levelName = Path.GetFileName(path);
        start.stageJson = json;
        start.filesToLoad = files;
        return start;
    }
}
