/*
 * Drives the app through each way of opening a course and checks what lands in the course scene.
 * Each test starts at scene 0, opens a course from the menu, from the backend or through the
 * tutorial, and runs frames until loading ends. It then checks that scene index 1 holds the
 * shipped course. OpenFromServer runs the backend requests one after another through Wait, so that
 * login, create, save and list have all answered before the web menu opens the course.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GILES;
using GILES.Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The menu opens a course file into the course scene (editor and trainee), the web build opens
/// a course from the server, and the tutorial opens through its injector.
/// </summary>
[Collection("Engine")]
public class StartTests : EngineTest
{
    public StartTests()
    {
        // Scenes are registered before index 0 is loaded, so every test begins at the menu scene.
        Scenes.Register();
        SceneManager.LoadScene(0);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MenuOpensTheCourseIntoTheCourseScene(bool trainee)
    {
        // The second argument is the negation of trainee, and the final assert expects the start
        // canvas to be active only in the trainee case.
        OpenFromMenu(ShippedCourse, !trainee);

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("course", LevelEditorOnLoaded.instance.lastLoadedName);
        // After loading, no StartStageOnLoad may remain in the scene.
        Assert.Null(Object.FindObjectOfType<StartStageOnLoad>());
        AssertShippedCourse();
        Assert.Equal(trainee, Object.FindObjectOfType<StartCanvas>().canvas.activeSelf);
    }

    [Fact]
    public void OnlyTheFilesTheCourseUsesAreImported()
    {
        // Renames the course's "Box" reference to Box.obj so it points at a file in streaming
        // assets; Other.obj sits beside it unreferenced, so only Box.obj should reach the prefab
        // browser.
        File.WriteAllText(Path.Combine(dir, "course.json"), File.ReadAllText(ShippedCourse).Replace("\"Box\"", "\"Box.obj\""));
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Box.obj"), "o Box");
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Other.obj"), "o Other");

        OpenFromMenu(Path.Combine(dir, "course.json"), false);

        Assert.NotNull(pb_PrefabBrowser.instance.GetPrefabFromName("Box.obj"));
        Assert.Null(pb_PrefabBrowser.instance.GetPrefabFromName("Other.obj"));
        Assert.Equal("Box.obj", pb_Scene.instance.transform.Find("Table/Box.obj").GetComponent<UploadedFile>().fileName);
    }

    [Fact]
    public void WebBuildOpensTheCourseFromTheServer()
    {
        using var backend = new Backend.BackendServer();
        OpenFromServer(backend, "course");

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        AssertShippedCourse();
    }

    [Fact]
    public void ACourseOpenedFromTheServerGreetsTheTraineeByItsName()
    {
        using var backend = new Backend.BackendServer();
        OpenFromServer(backend, "Pump check");
        // One more frame before reading the start canvas text; the spaces around the name make the
        // check match it as a whole word.
        EngineLoop.Frame();

        Assert.Contains(" Pump check ", Object.FindObjectOfType<StartCanvas>().text.text);
    }

    [Fact]
    public void TutorialOpensThroughItsInjector()
    {
        File.Copy(ShippedCourse, Path.Combine(Application.streamingAssetsPath, "tutorial.json"));

        Object.FindObjectOfType<TutorialLoader>().LoadTutorial();
        // The condition turns true once no TutorialInjector remains, and 1200 is passed as the
        // frame count.
        Frames(() => !Object.FindObjectOfType<TutorialInjector>(), 1200);

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        AssertShippedCourse();
        // Firing OnEnded stands for the course ending, after which the gaze restarter's target
        // must be shown.
        MiscLogicManager.instance.OnEnded.Invoke();
        Assert.True(Object.FindObjectOfType<GazeRestarter>().restartTarget.activeSelf);
    }

    /// <summary>
    /// The shipped course: a table with a box and a lamp; start, hiding the box, finish.
    /// </summary>
    static void AssertShippedCourse()
    {
        Transform root = pb_Scene.instance.transform;
        // Only the root's direct children are enumerated, so the box under Table is not listed,
        // and their order must be Table then Lamp.
        Assert.Equal(new[] { "Table", "Lamp" }, root.Cast<Transform>().Select(t => t.name));
        // The box is the first child of the first root child, Table.
        GameObject box = root.GetChild(0).GetChild(0).gameObject;
        ShowHideAction step = Object.FindObjectOfType<ShowHideAction>();
        Assert.Equal(box.GetComponent<HashHolder>().Hash, step.selectedHash);
        Assert.False(step.Show);
        // Three action objects in all: start, the hide step and finish.
        Assert.Equal(3, Object.FindObjectsOfType<ActionObject>().Length);
        // The chain is checked link by link: start leads to the hide step, and the hide step leads
        // to a FinishAction.
        Assert.Same(step, Next(Object.FindObjectOfType<StartAction>()));
        Assert.IsType<FinishAction>(Next(step));
    }

    /// <summary>
    /// A trainer saves the shipped course on the backend under the name, lists their courses and
    /// opens it from the web build's menu.
    /// </summary>
    static void OpenFromServer(Backend.BackendServer backend, string name)
    {
        backend.AddUser("trainer@test.example", "secret", "Trainer", "admin");
        NetworkManager network = NetworkManager.instance;
        network.url = backend.Url;
        // Each callback only sets done to true, so done is reset before each request; otherwise
        // the next Wait would pass at once on the previous answer.
        bool done = false;
        Wait(network.Login("trainer@test.example", "secret", _ => done = true, _ => { }), () => done);
        int id = 0;
        // id stays 0 until the create callback fires, so a nonzero id is the completion signal.
        Wait(network.CreateCurse(name, "", course => id = course.id), () => id != 0);
        done = false;
        Wait(network.SaveCourse(id, File.ReadAllText(ShippedCourse), _ => done = true), () => done);
        done = false;
        Wait(network.GetMyCurses(_ => done = true), () => done);

        Object.FindObjectOfType<MenuLoadSceneWebGL>().Open("courses/" + name);
        Frames(Program.Loaded);
    }

    /// <summary>
    /// Runs a web request's coroutine until it has answered.
    /// </summary>
    static void Wait(System.Collections.IEnumerator request, Func<bool> done)
    {
        // The coroutine is started on NetworkManager. Each pass sleeps 5 ms to give the server
        // time, then runs a frame so the coroutine can advance. With 1000 passes this allows about
        // 5 seconds before the final assert fails.
        NetworkManager.instance.StartCoroutine(request);
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Thread.Sleep(5);
            EngineLoop.Frame();
        }
        Assert.True(done());
    }
}
