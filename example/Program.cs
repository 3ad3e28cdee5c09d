using System;
using System.IO;
using System.Linq;
using System.Threading;
using GILES;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The start: opens a course file from the menu into the course scene, as the menu's button does,
/// runs the frames until it is loaded and prints what the course scene holds. Usage:
///   &lt;course file&gt; [--trainee]   open a course (in the editor, or as a trainee)
///   --backend [port [email password]...]   run the backend stand-in, with these trainers, until stopped
///   --relay                    run the LAN pose relay until stopped
/// The engine's folders are Data/ and PersistentData/ under the working directory, unless
/// UNITY_DATA_PATH and UNITY_PERSISTENT_DATA_PATH name others.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "--backend")
        {
            using var backend = new Backend.BackendServer(args.Length > 1 ? int.Parse(args[1]) : 0);
            // Each email and password pair after the port is a trainer who can log in.
            for (int i = 2; i + 1 < args.Length; i += 2)
                backend.AddUser(args[i], args[i + 1], args[i], "admin");
            Console.WriteLine("Backend stand-in at " + backend.Url);
            Thread.Sleep(Timeout.Infinite);
        }
        if (args.Length > 0 && args[0] == "--relay")
        {
            using var relay = new Relay.PoseRelay();
            Console.WriteLine("Pose relay on 127.0.0.1:42069");
            Thread.Sleep(Timeout.Infinite);
        }
        if (args.Length == 0 || !File.Exists(args[0]))
        {
            Console.WriteLine("usage: Example <course file> [--trainee] | --backend [port [email password]...] | --relay");
            return 1;
        }

        Scenes.Register();
        SceneManager.LoadScene(0);
        SavedUser.instance.isEditor = !args.Contains("--trainee");
        Object.FindObjectOfType<MenuLoadScene>().Open(args[0]);
        for (int frame = 0; frame < 3600 && !Loaded(); frame++)
            EngineLoop.Frame();
        // Comments and minimized nodes are applied a second after the load.
        EngineLoop.Frames(90);

        Print();
        return Loaded() ? 0 : 1;
    }

    /// <summary>
    /// True once the course handed over from the menu is built in the course scene with its graph.
    /// </summary>
    public static bool Loaded()
    {
        return LevelEditorOnLoaded.instance && LevelEditorOnLoaded.instance.lastLoadedJson != null
            && !Controller.Instance.isLoading && !LoadingManager.instance.isLoading;
    }

    static void Print()
    {
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().buildIndex + " (" + SceneManager.GetActiveScene().name + "), "
            + (SavedUser.instance.isEditor ? "editor" : "trainee") + " mode, course \"" + SavedUser.instance.levelName + "\"");
        Console.WriteLine("Objects:");
        foreach (Transform child in pb_Scene.instance.transform)
            PrintObject(child, "  ");
        Console.WriteLine("Nodes:");
        foreach (ActionObject node in Object.FindObjectsOfType<ActionObject>())
            Console.WriteLine("  " + node.name + " " + node.GetType().Name + (string.IsNullOrEmpty(node.comment) ? "" : " \"" + node.comment + "\""));
        Console.WriteLine("Connections:");
        foreach (ActionObject node in Object.FindObjectsOfType<ActionObject>())
            foreach (string id in Controller.Instance.GetOutputConnectionsToObject(node.name))
                Console.WriteLine("  " + node.GetType().Name + " -> " + Controller.Instance.GetActionByIn(Controller.Instance.GetConnectionById(id).toId).GetType().Name);
        StartCanvas start = Object.FindObjectOfType<StartCanvas>();
        if (start && start.canvas.activeSelf)
            Console.WriteLine("Start canvas: " + start.text.text);
    }

    static void PrintObject(Transform t, string indent)
    {
        HashHolder hash = t.GetComponent<HashHolder>();
        Console.WriteLine(indent + t.name + (hash ? " #" + hash.Hash : "") + " at " + t.localPosition);
        foreach (Transform child in t)
            PrintObject(child, indent + "  ");
    }
}
