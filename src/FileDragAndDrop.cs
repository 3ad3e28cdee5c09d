using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using B83.Win32;
using GILES.Interface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Brings files into the editor: dropped or saved files, the course's files from StreamingAssets
/// and files from the server. Each file becomes an asset object under paretnObject, carrying its
/// data for the upload, and is listed in the asset browser by type.
/// </summary>
public class FileDragAndDrop : MonoBehaviour
{
    public static FileDragAndDrop instance;

    /// <summary>Holds the imported asset objects.</summary>
    public GameObject paretnObject;

    private static readonly HashSet<string> ModelTypes = new HashSet<string>
    {
        "3d", "3ds", "3mf", "ac", "ac3d", "acc", "amf", "amj", "ase", "ask", "b3d", "blend", "bvh", "cob", "dae",
        "dxf", "enff", "fbx", "gltf", "glb", "ifc", "irr", "irrmesh", "lwo", "lws", "lxo", "md2", "md3", "md5",
        "mdc", "mdl", "mesh", "xml", "mot", "ms3d", "ndo", "nff", "obj", "off", "ogex", "ply", "pmx", "prj", "q3o",
        "q3s", "raw", "scn", "sib", "smd", "stl", "ter", "uc", "vta", "x", "x3d", "xgl", "zgl", "zip"
    };

    private static readonly HashSet<string> CadTypes = new HashSet<string> { "stp", "step", "3dxml" };

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Dropped files (and files the editor saves). A file from outside StreamingAssets is copied
    /// there first, so a course that uses it finds it when opened. pos is the drop point, (-1, -1)
    /// when there is none.
    /// </summary>
    public void OnFiles(List<string> paths, POINT pos)
    {
        string assets = Path.GetFullPath(Application.streamingAssetsPath);
        foreach (string dropped in paths)
        {
            // The drop hook gives Windows paths.
            string path = Path.GetFullPath(dropped.Replace('\\', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
            {
                Debug.LogWarning("Dropped file not found: " + path);
                continue;
            }
            if (!path.StartsWith(assets))
            {
                Directory.CreateDirectory(assets);
                string copy = Path.Combine(assets, Path.GetFileName(path));
                File.Copy(path, copy, true);
                path = copy;
            }
            OnFileData(File.ReadAllBytes(path), Path.GetFileName(path), File.GetLastWriteTimeUtc(path).ToString("o"), new NetworkManager.WSFile { fileSavedURL = path });
        }
        StartCoroutine(LateRebuild());
    }

    /// <summary>
    /// Loads the given files, and every file under the given folders, one file per frame so the
    /// editor keeps running.
    /// </summary>
    public IEnumerator ThreadedLoad(List<string> paths, bool global)
    {
        SetLoading(true);
        List<string> files = new List<string>();
        foreach (string path in paths)
        {
            if (Directory.Exists(path))
                files.AddRange(Directory.GetFiles(path, "*", SearchOption.AllDirectories));
            else if (File.Exists(path))
                files.Add(path);
        }

        foreach (string file in files)
        {
            OnFileData(File.ReadAllBytes(file), Path.GetFileName(file), File.GetLastWriteTimeUtc(file).ToString("o"), new NetworkManager.WSFile { fileSavedURL = file }, global);
            yield return null;
        }

        SetLoading(false);
        yield return LateRebuild();
    }

    /// <summary>
    /// Turns one file's data into an asset by its type. file.fileSavedURL names the local file when
    /// there is one; data from elsewhere (the server, the model editor) is written into
    /// StreamingAssets. A file already loaded only gets the new data (model edits are put onto their
    /// model again). With rebuild, the panels are refreshed afterwards.
    /// </summary>
    public void OnFileData(byte[] data, string fileName, string modified, NetworkManager.WSFile file, bool global = false, bool rebuild = false)
    {
        string type = Path.GetExtension(fileName).TrimStart('.').ToLower();
        string path = LocalPath(data, fileName, file);

        if (type == "mod")
            ApplyModelEdits(Path.GetFileNameWithoutExtension(fileName), System.Text.Encoding.UTF8.GetString(data));
        if (type != "hlp" && UpdateLoaded(data, fileName))
            return;

        GameObject asset = null;
        pb_PrefabBrowser.LoadPanel panel = pb_PrefabBrowser.LoadPanel.None;
        switch (type)
        {
            // Courses and environments are opened, not imported.
            case "json":
            case "env":
                return;

            case "gtag":
                GlobalTagManager.instance.LoadData(data);
                return;

            case "tag":
                // "<asset file>.tag": the asset's tags are read again.
                string assetName = Path.GetFileNameWithoutExtension(fileName);
                foreach (TagCloud tagCloud in FindObjectsOfType<TagCloud>(true))
                    if (tagCloud.name == assetName)
                        tagCloud.TryLoad();
                return;

            case "png":
            case "jpg":
            case "jpeg":
            case "bmp":
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                texture.name = fileName;
                GlobalTextureHolder.instance.SetFullRes(fileName, texture);
                asset = new GameObject(fileName);
                asset.AddComponent<RawImage>().texture = texture;
                panel = pb_PrefabBrowser.LoadPanel.Pictures;
                break;

            case "mp4":
                asset = new GameObject(fileName);
                VideoPlayer video = asset.AddComponent<VideoPlayer>();
                video.url = path;
                video.isLooping = true;
                panel = pb_PrefabBrowser.LoadPanel.Videos;
                break;

            case "mp3":
            case "wav":
                asset = new GameObject(fileName);
                asset.AddComponent<NAudioPlayer>().SetFilePath(path);
                panel = pb_PrefabBrowser.LoadPanel.Sounds;
                break;

            case "hlp":
                asset = HelpObject(fileName, System.Text.Encoding.UTF8.GetString(data));
                panel = pb_PrefabBrowser.LoadPanel.Helps;
                break;

            case "lua":
                asset = new GameObject(fileName);
                panel = pb_PrefabBrowser.LoadPanel.Scripts;
                break;

            // Quizzes are listed by the quiz steps, not in the browser.
            case "qiz":
                asset = new GameObject(fileName);
                break;

            case "mod":
                asset = new GameObject(fileName);
                break;

            default:
                if (ModelTypes.Contains(type))
                    FindObjectOfType<RuntimeTriLibLoader>().LoadFromMemory(data, fileName, paretnObject, global, false);
                else if (CadTypes.Contains(type))
                    FindObjectOfType<RuntimeCADLoader>().LoadUploadedModel(data, fileName);
                else
                    Debug.Log(fileName + ": no case for this file type");
                if (rebuild)
                    StartCoroutine(LateRebuild());
                return;
        }

        UploadedFile uploaded = asset.AddComponent<UploadedFile>();
        uploaded.modelData = data;
        uploaded.fileName = fileName;
        uploaded.global = global;
        asset.transform.SetParent(paretnObject.transform, false);

        if (panel != pb_PrefabBrowser.LoadPanel.None)
        {
            TagCloud tags = asset.AddComponent<TagCloud>();
            tags.filePath = path;
            tags.TryLoad();
            pb_PrefabBrowser.instance.AddGameObject(asset, panel, path, global);
        }

        if (rebuild)
            StartCoroutine(LateRebuild());
    }

    /// <summary>
    /// Refreshes the hierarchy and the asset browser a little after a load.
    /// </summary>
    public IEnumerator LateRebuild()
    {
        yield return new WaitForSeconds(0.11f);
        pb_Hierarchy.instance.RebuildInspector();
        pb_PrefabBrowser.instance.ReloadAll();
    }

    public void SetLoading(bool loading)
    {
        if (loading)
        {
            LoadingManager.instance.SetLoading();
            LoadingManager.instance.ShowWindow();
        }
        else
        {
            LoadingManager.instance.HideWindow(false);
        }
    }

    private static string LocalPath(byte[] data, string fileName, NetworkManager.WSFile file)
    {
        if (file.fileName == null && !string.IsNullOrEmpty(file.fileSavedURL) && File.Exists(file.fileSavedURL))
            return file.fileSavedURL;

        Directory.CreateDirectory(Application.streamingAssetsPath);
        string path = Path.Combine(Application.streamingAssetsPath, fileName);
        File.WriteAllBytes(path, data);
        return path;
    }

    /// <summary>
    /// Gives an already loaded file its new data; false when the file is new.
    /// </summary>
    private bool UpdateLoaded(byte[] data, string fileName)
    {
        foreach (UploadedFile uploaded in paretnObject.GetComponentsInChildren<UploadedFile>(true))
        {
            if (uploaded.fileName == fileName)
            {
                uploaded.modelData = data;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A help note: eight colon-separated numbers (text RGBA, background RGBA), a newline, then the
    /// text.
    /// </summary>
    private static GameObject HelpObject(string fileName, string text)
    {
        string[] values = text.Split(':');
        GameObject help = new GameObject(fileName);
        TextMeshPro tm = help.AddComponent<TextMeshPro>();
        tm.color = new Color(Convert.ToSingle(values[0]), Convert.ToSingle(values[1]), Convert.ToSingle(values[2]), Convert.ToSingle(values[3]));
        tm.text = text.Remove(0, text.IndexOf("\n") + 1);
        tm.autoSizeTextContainer = true;

        GameObject background = new GameObject("BG");
        background.transform.SetParent(help.transform, false);
        background.AddComponent<Image>().color = new Color(Convert.ToSingle(values[4]), Convert.ToSingle(values[5]), Convert.ToSingle(values[6]), Convert.ToSingle(values[7]));
        help.transform.localScale = Vector3.one * 0.02f;
        return help;
    }

    /// <summary>
    /// Model-editor edits ("index;x;y;z;" per line) put onto the mesh of the named model asset
    /// (kept, like every asset, under the inactive holder).
    /// </summary>
    private static void ApplyModelEdits(string modelName, string edits)
    {
        GameObject model = pb_PrefabBrowser.instance.GetPrefabFromName(modelName);
        MeshFilter filter = model ? model.GetComponentInChildren<MeshFilter>(true) : null;
        if (filter == null)
            return;

        Mesh mesh = filter.mesh;
        Vector3[] vertices = mesh.vertices;
        foreach (string line in edits.Split('\n'))
        {
            string[] parts = line.Split(';');
            if (parts.Length < 4)
                continue;
            vertices[int.Parse(parts[0])] = new Vector3(float.Parse(parts[1]), float.Parse(parts[2]), float.Parse(parts[3]));
        }
        mesh.vertices = vertices;
    }
}
