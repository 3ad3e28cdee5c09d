using System.IO;
using System.Linq;
using GILES;
using GILES.Interface;
using UnityEngine;

/// <summary>
/// Imports 3D models into the asset browser: the TriLib package reads a model's mesh onto an
/// object named after its file, which gets its data and goes under the given parent.
/// </summary>
public class RuntimeTriLibLoader : MonoBehaviour
{
    /// <summary>
    /// Makes the model's object and registers it as a model asset; with modelEditor it becomes the
    /// model editor's current model.
    /// </summary>
    public void LoadFromMemory(byte[] data, string fileName, GameObject parent, bool global, bool modelEditor)
    {
        GameObject model = new GameObject(fileName);
        if (parent)
            model.transform.SetParent(parent.transform, false);
        TriLibCore.AssetLoader.LoadModel(data, fileName, model);

        UploadedFile uploaded = model.AddComponent<UploadedFile>();
        uploaded.modelData = data;
        uploaded.fileName = fileName;
        uploaded.global = global;

        // The file the model came from, if it is kept in StreamingAssets.
        string path = Directory.Exists(Application.streamingAssetsPath)
            ? Directory.EnumerateFiles(Application.streamingAssetsPath, fileName, SearchOption.AllDirectories).FirstOrDefault() ?? ""
            : "";
        TagCloud tagCloud = model.AddComponent<TagCloud>();
        tagCloud.filePath = path;
        tagCloud.TryLoad();

        if (!modelEditor)
            pb_PrefabBrowser.instance.AddGameObject(model, pb_PrefabBrowser.LoadPanel.Models, path, global);

        if (modelEditor && ModelEditorLogicManager.instance)
            ModelEditorLogicManager.instance.currentModel = model;
    }

    /// <summary>
    /// Downloads the named file from the backend and loads it.
    /// </summary>
    public void ModelFromURL(string fileName, bool modelEditor)
    {
        StartCoroutine(pb_MonoBehaviourSingleton<NetworkManager>.instance.GetFile(fileName, data =>
            LoadFromMemory(data, fileName, null, false, modelEditor)));
    }
}
