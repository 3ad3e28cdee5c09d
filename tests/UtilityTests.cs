/*
 * Exercises utility classes and sample scripts inside the engine test harness, building each
 * fixture in code. It checks a zip round trip, URL joining, HSV conversion both ways, the
 * main-thread queue, object serialization, delayed actions and several sample components. Time is
 * moved only through EngineLoop.Frame or Frames, so every assertion depends on how many frames,
 * and how much game time, have passed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CurvedUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Zip, URL join, HSV, the main-thread queue, binary object save, and the sample and
/// developer scripts.
/// </summary>
[Collection("Engine")]
public class UtilityTests : EngineTest
{
    public UtilityTests() : base(false)
    {
    }

    [Fact]
    public void ZipUrlHsvMainThreadQueueAndObjectSave()
    {
        string file = Path.Combine(dir, "cube.fbx");
        // 10000 bytes cycling through 0 to 6 give the archive a sizeable, repetitive payload to
        // round-trip.
        byte[] content = Enumerable.Range(0, 10000).Select(i => (byte)(i % 7)).ToArray();
        File.WriteAllBytes(file, content);
        Zipper.instance.Compress(file);
        // The original is deleted first, so the equality check proves Decompress rebuilt it from
        // the .zip rather than finding the old file.
        File.Delete(file);
        Zipper.instance.Decompress(file + ".zip");
        Assert.Equal(content, File.ReadAllBytes(file));

        // The slashes at the end of one part and the start of the next collapse into a single
        // separator.
        Assert.Equal("http://127.0.0.1:5000/uploads/a.png", UrlCombine.Combine("http://127.0.0.1:5000/", "/uploads/", "a.png"));

        // Orange (1, 0.6, 0) has max 1 and min 0, so S is 1; with red as max, H = 60 × (0.6 − 0) /
        // (1 − 0) = 36 degrees.
        HsvColor orange = HSVUtil.ConvertRgbToHsv(new Color(1, 0.6f, 0));
        Assert.Equal(36, orange.H, 3);
        Assert.Equal(1, orange.S, 3);
        Color back = HSVUtil.ConvertHsvToRgb(orange.H, orange.S, orange.V, 1);
        // Rounding to 3 places absorbs float error from the round trip.
        Assert.Equal(new[] { 1f, 0.6f, 0f }, new[] { back.r, back.g, back.b }.Select(c => (float)Math.Round(c, 3)));

        int ranOn = -1;
        // The enqueue runs on a pool thread and Wait only blocks until the item is queued; the
        // action must not run until the next frame drains the queue on the test's own thread.
        Task.Run(() => ExecuteOnMainThread.instance.RunOnMainThread.Enqueue(() => ranOn = Environment.CurrentManagedThreadId)).Wait();
        Assert.Equal(-1, ranOn);
        EngineLoop.Frame();
        Assert.Equal(Environment.CurrentManagedThreadId, ranOn);

        var root = new GameObject("Fixture");
        var part = new GameObject("Part");
        part.transform.SetParent(root.transform);
        part.transform.localPosition = new Vector3(1, 2, 3);
        part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
        part.AddComponent<MeshRenderer>();
        var wrapper = new GameObject("Loaded").transform;
        // Serializes the two-level hierarchy and rebuilds it under wrapper; parent, local
        // position, mesh vertices and renderer must all survive.
        GameObject copy = GameObjectSerializer.DeserializeGameObject(GameObjectSerializer.SerializeGameObject(root, true), wrapper);
        Transform loaded = copy.transform.Find("Part");
        Assert.Same(wrapper, copy.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), loaded.localPosition);
        Assert.Equal(3, loaded.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        Assert.NotNull(loaded.GetComponent<MeshRenderer>());
    }

    [Fact]
    public void AGreyHasNoHueOrSaturationAndComesBackGrey()
    {
        // With max equal to min, saturation is 0 and hue falls to 0; 0.2 × 255 = 51, so each
        // channel comes back as 51/255, and the 0.5 alpha leaves RGB unchanged.
        HsvColor grey = HSVUtil.ConvertRgbToHsv(new Color(0.2f, 0.2f, 0.2f));
        Assert.Equal(0, grey.H);
        Assert.Equal(0, grey.S);
        Color back = HSVUtil.ConvertHsvToRgb(grey.H, grey.S, grey.V, 0.5f);
        Assert.Equal(back.r, back.g);
        Assert.Equal(back.g, back.b);
        Assert.Equal(51 / 255f, back.r, 4);
    }

    [Fact]
    public void ADelayedActionWaitsForItsGameTime()
    {
        bool ran = false;
        // The delay is 0.5 s: 20 frames of 0.02 s reach only 0.4 s, and 10 more reach 0.6 s, past
        // the delay.
        ExecuteOnMainThread.instance.DelayedAction(() => ran = true, 0.5f);
        EngineLoop.Frames(20, 0.02f);
        Assert.False(ran);
        EngineLoop.Frames(10, 0.02f);
        Assert.True(ran);
    }

    [Fact]
    public void SampleScriptsRunTheirOwnBehaviour()
    {
        string loaded = null;
        // Scenes 5 and 6 record their own names when loaded, so the two menu buttons below can be
        // checked.
        EngineLoop.RegisterScene(5, "ShowLicense", () => loaded = "ShowLicense");
        EngineLoop.RegisterScene(6, "WebGLFileUploaderExample", () => loaded = "WebGLFileUploaderExample");

        var banner = new GameObject("Banner");
        var curved = banner.AddComponent<CurvedUISettings>();
        var label = new GameObject("Label").AddComponent<Text>();
        label.transform.SetParent(banner.transform);
        banner.AddComponent<CUI_AnimateCurvedFillOnStart>();
        var colored = new GameObject("Colored");
        colored.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        var colors = colored.AddComponent<CUI_ChangeColor>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var cube = new GameObject("Cube");
        var touch = new GameObject("Touch").AddComponent<WebGLFileUploaderExample.TouchController>();
        touch.Cube = cube;

        EngineLoop.Frames(30);
        // After 30 frames the first message shows and the ring fill is still within 0 to 0.15;
        // after 90 more, the final text shows and the ring is full.
        Assert.Equal("Accesing Mainframe...", label.text);
        Assert.InRange(curved.RingFill, 0, 0.15f);
        EngineLoop.Frames(90);
        Assert.Equal("Mainframe Active", label.text);
        Assert.Equal(1, curved.RingFill);

        // The gun's beam stops at a canvas graphic it points at, and runs on past the canvas's edge.
        var screen = new GameObject("Screen", typeof(RectTransform), typeof(Canvas), typeof(BoxCollider), typeof(CurvedUIRaycaster));
        screen.transform.position = new Vector3(0, 0, 5);
        var panel = new GameObject("Panel", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
        panel.SetParent(screen.transform, false);
        panel.sizeDelta = new Vector2(0.5f, 0.5f);
        var gun = new GameObject("Gun").AddComponent<CUI_GunController>();
        var beam = new GameObject("Beam").transform;
        Scenes.Set(gun, "ControlledCanvas", curved);
        Scenes.Set(gun, "LaserBeamTransform", beam);
        EngineLoop.Frame();
        // A BoxCollider's default unit size puts its near face at z 4.5, so the beam from the
        // origin stops at length 4.5.
        Assert.Equal(4.5f, beam.localScale.z, 3);
        // At x 0.4 the ray misses the 0.5-wide panel, whose half width is 0.25, and the beam takes
        // its 10000 length.
        gun.transform.position = new Vector3(0.4f, 0, 0);
        EngineLoop.Frame();
        Assert.Equal(10000, beam.localScale.z);

        colors.ChangeColorToCyan();
        Assert.Equal(Color.cyan, colored.GetComponent<Renderer>().material.color);

        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 0.5f);
        EngineLoop.Frame();
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
        // A one-frame drag with Mouse X at 0.5 turns the cube by −4 degrees, which Unity reports
        // as 356.
        Assert.Equal(360 - 4, cube.transform.localEulerAngles.y, 3);

        var unit = new GameObject("Unit").AddComponent<DummyControlUnit>();
        var cells = Enumerable.Range(0, 2).Select(i => new GameObject("Cell" + i).AddComponent<DragAndDropCell>()).ToArray();
        foreach (var cell in cells)
            cell.transform.SetParent(unit.transform);
        var item = new GameObject("Item").AddComponent<DragAndDropItem>();
        // Three adds into two cells: both cells end up filled, and three DragAndDropItem objects
        // exist in total.
        unit.AddItemInFreeCell(item);
        unit.AddItemInFreeCell(item);
        unit.AddItemInFreeCell(item);
        Assert.All(cells, c => Assert.NotNull(c.GetItem()));
        Assert.Equal(3, Object.FindObjectsOfType<DragAndDropItem>().Length);
        unit.RemoveFirstItem();
        // Removal shows after a frame: the first cell is emptied and the second keeps its item.
        EngineLoop.Frame();
        Assert.Null(cells[0].GetItem());
        Assert.NotNull(cells[1].GetItem());

        // The license button loads scene 5 and the back button loads scene 6, each seen only after
        // a frame.
        new GameObject("Menu").AddComponent<WebGLFileUploaderExample.WebGLFileUploaderExample>().OnShowLicenseButtonClick();
        EngineLoop.Frame();
        Assert.Equal("ShowLicense", loaded);
        new GameObject("License").AddComponent<WebGLFileUploaderExample.ShowLicense>().OnBackButtonClick();
        EngineLoop.Frame();
        Assert.Equal("WebGLFileUploaderExample", loaded);

        for (int i = 0; i < 10; i++)
            StFPS.Counter(9, 0.02f);
        // After ten warm-up calls at 0.02 s each, the counter reports 50, which is 1 / 0.02.
        Assert.Equal(50, StFPS.Counter(9, 0.02f));
    }
}
