/*
 * Loads a saved course stage from the file dialog. The name after the last slash of the chosen
 * path is used to look up the stage JSON in the network manager's cache. That JSON is placed on a
 * StartStageOnLoad component on a new object, and then scene index 1 is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GILES;
using GILES.Interface;
using System;
using GLTFast;
using Debug = UnityEngine.Debug;



public class MenuLoadSceneWebGL : MonoBehaviour
{
    public pb_FileDialog selectorWindow;

    public void OpenLoadPanel(){
        selectorWindow.AddOnSaveListener(OnOpen);
    }

    private void OnOpen(string path){
        Open(path);
    }

    public void Open(string path){
        // Only the part after the last '/' is used as the key, so "levels/intro" becomes "intro";
        // a path with no slash gives LastIndexOf -1 and is used whole.
        OpenCallback(NetworkManager.instance.GetDataFromCourseNameInCache(path.Remove(0,path.LastIndexOf('/')+1)));
    }

    public void OpenCallback(string json){
        Debug.Log(json);
        GameObject obj = new GameObject("loader_network");
        var start = obj.AddComponent<StartStageOnLoad>();
        start.stageJson = json;
        // The level name comes from the network manager's selected level, not from the chosen
        // path.
        SavedUser.instance.levelName = start.levelName = NetworkManager.instance.selectedLevel.name;

        pb_ModalWindow.Hide();
        SceneManager.LoadScene(1);
    }


}
