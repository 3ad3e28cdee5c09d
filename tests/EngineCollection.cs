using System;
using System.IO;
using System.Linq;
using GILES;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The engine stand-in keeps its objects in statics, so the tests that drive it run one at a time.</summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

/// <summary>
/// A fresh engine and a temp folder for the data paths (with the streaming assets folder unless told
/// not to) for each test; both are cleared after it.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected static readonly string ShippedCourse = Path.Combine(AppContext.BaseDirectory, "course.json");
    protected readonly string dir = Directory.CreateTempSubdirectory("engine").FullName;

    protected EngineTest(bool streamingAssets = true)
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dir, "Data"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "Persistent"));
        if (streamingAssets)
            Directory.CreateDirectory(Application.streamingAssetsPath);
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Opens the course file from the menu scene, in the editor or as a trainee, runs the frames until
    /// it is built, then as many more as asked.
    /// </summary>
    protected static void OpenFromMenu(string path, bool editor, int frames = 0)
    {
        SavedUser.instance.isEditor = editor;
        Object.FindObjectOfType<MenuLoadScene>().Open(path);
        Frames(Program.Loaded);
        EngineLoop.Frames(frames);
    }

    /// <summary>
    /// The level object at the path under the level root, or null.
    /// </summary>
    protected static GameObject Level(string path)
    {
        Transform t = pb_Scene.instance.transform.Find(path);
        return t ? t.gameObject : null;
    }

    /// <summary>
    /// The node the first output of this node leads to.
    /// </summary>
    protected static ActionObject Next(ActionObject node)
    {
        Controller graph = Controller.Instance;
        return graph.GetActionByIn(graph.GetConnectionById(graph.GetOutputConnectionsToObject(node.name).Single()).toId);
    }

    /// <summary>
    /// Types into the field and leaves it.
    /// </summary>
    protected static void Edit(UnityEngine.UI.InputField field, string text)
    {
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    protected static void Frames(Func<bool> done, int max = 600)
    {
        for (int i = 0; i < max && !done(); i++)
            EngineLoop.Frame();
        Assert.True(done());
    }
}
