/*
 * Drives the course editor through its own components, the way a trainer would. Each test finds or
 * builds the buttons, inspector rows, drop cells and dialogs, invokes their click, drop or edit
 * handlers, and lets the engine loop run frames so deferred work finishes. It then checks the
 * level under pb_Scene, the course graph's nodes, the files written and the asset browser's
 * entries. xUnit makes a new instance per test, so the constructor gives each test the chair
 * prefab and the shipped course opened from the menu. The tests share the "Engine" collection, so
 * xUnit runs them one after another, as they share static instances such as pb_Selection and
 * HashingManager and the streaming assets folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GILES;
using GILES.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Gltf = SharpGLTF.Schema2;
using Object = UnityEngine.Object;
using static Scenes;

/// <summary>
/// The course editor. Each test starts in the course scene with the shipped course
/// opened from the menu as a trainer (a table with a box, a lamp; start, hide the box, finish).
/// </summary>
[Collection("Engine")]
public class EditorTests : EngineTest
{
    public EditorTests()
    {
        Scenes.Register();
        // A chair the build ships for the asset browser.
        GameObject chair = new GameObject("Chair", typeof(MeshFilter), typeof(MeshRenderer));
        // The "seat" tag does not match the later search for "wood", which is how the browser test
        // tells that the filter hid the chair.
        chair.AddComponent<TagCloud>().tags.Add("seat");
        // Seat and Back are the parts the asset test works on: it deletes Back and expects only
        // Seat after a save and load.
        new GameObject("Seat").transform.SetParent(chair.transform, false);
        new GameObject("Back").transform.SetParent(chair.transform, false);
        // Registered under Prefabs/Chair; the browser tests expect it as the only entry of the
        // Unknown panel, named Chair.
        Resources.Register("Prefabs/Chair", chair);
        // Scene 0 is the menu, as Exit checks with buildIndex 0, so the course is opened from the
        // menu the way a user opens it.
        SceneManager.LoadScene(0);
        OpenFromMenu(ShippedCourse, true, 60);
    }

    // Save the course through the save dialog, leave the editor, open the file again from the menu.
    [Fact]
    public void SavedCourseOpensAgainWithItsEditorData()
    {
        GameObject box = Level("Table/Box");
        // The id is read before any edit so that, after the reload, the box can be shown to keep
        // the same hash and the step to still point at it.
        string hash = box.GetComponent<HashHolder>().Hash;
        box.AddComponent<RenameObject>().NewName = "Red box";
        box.AddComponent<StaticGO>();
        box.AddComponent<OffsetHolder>();
        pb_Selection.SetSelection(box);
        // Selecting the box opens the grip panel; the offset and the left rotation go in through
        // its vector rows, so the saved values pass through the inspector rather than being set on
        // the component.
        pb_OffsetHolderEditor grip = Panel<pb_OffsetHolderEditor>();
        Edit(Row<pb_Vector3Inspector>(grip, "Offset").x, "0.1");
        Edit(Row<pb_Vector3Inspector>(grip, "Left Rotation").y, "90");
        // The position is set on the transform directly and comes back as (0.5, 1, 0) only if the
        // save writes the transform.
        box.transform.localPosition = new Vector3(0.5f, 1, 0);
        string path = Path.Combine(dir, "saved.json");

        pb_SaveSceneButton save = new GameObject("Save").AddComponent<pb_SaveSceneButton>();
        save.dialogPrefab = DialogPrefab();
        save.OpenSavePanel();
        SaveInDialog(path);
        // Saving finishes over later frames, so the condition given to Frames is both the file
        // existing and LoadingManager no longer loading.
        Frames(() => File.Exists(path) && !LoadingManager.instance.isLoading);

        // Leaving for the menu and opening the file again means every check below reads what came
        // from disk, not the objects edited above.
        Exit();
        OpenFromMenu(path, true, 60);

        box = Level("Table/Box");
        Assert.Equal(hash, box.GetComponent<HashHolder>().Hash);
        Assert.Equal("Red box", box.GetComponent<RenameObject>().NewName);
        Assert.NotNull(box.GetComponent<StaticGO>());
        Assert.Equal(new Vector3(0.1f, 0, 0), box.GetComponent<OffsetHolder>().Offset);
        Assert.Equal(new Vector3(0, 90, 0), box.GetComponent<OffsetHolder>().LeftRotation);
        Assert.Equal(new Vector3(0.5f, 1, 0), box.transform.localPosition);
        // The hide step still names the box by the hash recorded before the save.
        Assert.Equal(hash, Object.FindObjectOfType<ShowHideAction>().selectedHash);
        // Three nodes: the saved graph comes back whole, with no node added or lost.
        Assert.Equal(3, Object.FindObjectsOfType<ActionObject>().Length);
    }

    // A new scene empties the level, the graph and the ids.
    [Fact]
    public void NewSceneLeavesNothingOfTheOldCourse()
    {
        string hash = Level("Table/Box").GetComponent<HashHolder>().Hash;

        new GameObject("New").AddComponent<pb_NewSceneButton>().OpenNewScene();
        EngineLoop.Frames(60);

        // After the new scene the level root has no children at all, not even the Table.
        Assert.Equal(0, pb_Scene.instance.transform.childCount);
        Assert.Empty(Object.FindObjectsOfType<ActionObject>());
        // A null lookup of the old hash shows the id registry was cleared, not only the objects
        // destroyed.
        Assert.Null(HashingManager.instance.GetGOFromHash(hash));
        // The hierarchy rows are found by their ReferenceSaver, as Entry does; none may be left
        // pointing at old objects.
        Assert.Empty(Object.FindObjectOfType<pb_Hierarchy>().inspectorScrollPanel.GetComponentsInChildren<ReferenceSaver>());
    }

    // While the environment is edited, saving writes only the environment; opening the
    // course of that name puts it back under "Environment" beside the course's own objects.
    [Fact]
    public void EnvironmentIsSavedApartAndLoadedWithItsCourse()
    {
        GameObject environment = new GameObject("Environment");
        // The Environment object sits under the level root, beside Table and Lamp, with one child
        // to look for after the reload.
        environment.transform.SetParent(pb_Scene.instance.transform, false);
        new GameObject("Wall").transform.SetParent(environment.transform, false);
        new GameObject("Toggle").AddComponent<EnviromentEditorToggle>().ToggleEdit();
        // In environment editing the course's own objects are hidden, so Table is inactive.
        Assert.False(Level("Table").activeSelf);

        string env = Path.Combine(Application.streamingAssetsPath, "course.env");
        pb_SaveSceneButton save = new GameObject("Save").AddComponent<pb_SaveSceneButton>();
        save.Save(env);
        Frames(() => File.Exists(env) && !LoadingManager.instance.isLoading);
        // The quoted name "Table" is absent from the written file, so only the environment was
        // saved.
        Assert.DoesNotContain("\"Table\"", File.ReadAllText(env));

        Exit();
        OpenFromMenu(ShippedCourse, true, 60);
        Assert.NotNull(Level("Environment/Wall"));
        // After the course is opened again, its Table is active once more and the Wall is back
        // under Environment.
        Assert.True(Level("Table").activeSelf);
    }

    // Saving over a file asks first; No keeps the file and says so, Yes overwrites it.
    [Fact]
    public void SavingOverAFileAsksFirst()
    {
        string path = Path.Combine(dir, "course.json");
        // The file holds "old" so the checks can tell whether it was overwritten.
        File.WriteAllText(path, "old");
        (Button yes, Button no) = YesNo();
        pb_SaveSceneButton save = new GameObject("Save").AddComponent<pb_SaveSceneButton>();

        save.Save(path);
        no.onClick.Invoke();
        EngineLoop.Frames(10);
        Assert.Equal("old", File.ReadAllText(path));
        // The cancel is reported in the popup at Canvas/Popup/Title, not in the yes/no popup that
        // asked.
        Assert.Equal("SAVE_CANCELED", GameObject.Find("Canvas/Popup/Title").GetComponent<Text>().text);

        save.Save(path);
        yes.onClick.Invoke();
        Frames(() => File.ReadAllText(path) != "old" && !LoadingManager.instance.isLoading);
        // The overwritten file is a JSON array of level nodes; the first node's first child is
        // Table.
        Assert.Equal("Table", (string)JArray.Parse(File.ReadAllText(path))[0]["children"][0]["name"]);
    }

    // A course without a start node gets one before it is saved.
    [Fact]
    public void CourseWithoutStartGetsOneWhenSaved()
    {
        new GameObject("New").AddComponent<pb_NewSceneButton>().OpenNewScene();
        EngineLoop.Frames(10);
        string path = Path.Combine(dir, "empty.json");

        new GameObject("Save").AddComponent<pb_SaveSceneButton>().Save(path);
        Frames(() => File.Exists(path) && !LoadingManager.instance.isLoading);
        // Exactly one StartAction exists after saving an emptied graph, and its type name is in
        // the file.
        Assert.Single(Object.FindObjectsOfType<StartAction>());
        Assert.Contains("StartAction", File.ReadAllText(path));
    }

    // An object made from a browser asset is made from it again on load, without the
    // parts deleted from it in the editor.
    [Fact]
    public void AssetPartsDeletedInTheEditorStayDeleted()
    {
        // Single also checks that the chair is the only entry of the Unknown panel; clicking it
        // spawns the chair into the level.
        Buttons(pb_PrefabBrowser.instance.Unknown).Single().onClick.Invoke();
        pb_Selection.SetSelection(Level("Chair/Back"));
        Toolbar("Delete").onClick.Invoke();

        // An in-memory save and load is enough here: the reloaded chair is rebuilt from its
        // browser asset, which is why it has a MeshRenderer again.
        pb_Scene.LoadLevel(pb_Scene.SaveLevel(), false);
        GameObject chair = Level("Chair");
        Assert.NotNull(chair.GetComponent<MeshRenderer>());
        // Only Seat is left as a child; the Back deleted in the editor is not made again from the
        // asset.
        Assert.Equal(new[] { "Seat" }, chair.transform.Cast<Transform>().Select(t => t.name));
    }

    // Delete the selection with the delete button, undo puts it back, the redo button deletes it again.
    [Fact]
    public void DeleteUndoAndRedo()
    {
        GameObject box = Level("Table/Box");
        Button delete = Toolbar("Delete"), undo = Toolbar("Undo"), redo = Toolbar("Redo");
        pb_RedoButton redoButton = redo.GetComponent<pb_RedoButton>();
        // With nothing selected and nothing done yet, both Delete and Undo are off.
        Assert.False(delete.interactable);
        Assert.False(undo.interactable);

        pb_Selection.SetSelection(box);
        Assert.True(delete.interactable);
        delete.onClick.Invoke();
        Assert.Null(Level("Table/Box"));
        Assert.Null(pb_Selection.activeGameObject);
        // Redo stays off right after a delete, since nothing has been undone.
        Assert.False(redo.interactable);

        undo.onClick.Invoke();
        Assert.False(undo.interactable);
        // Assert.Same: undo brings back the very object deleted, not a copy, and selects it again.
        Assert.Same(box, Level("Table/Box"));
        Assert.Same(box, pb_Selection.activeGameObject);
        Assert.True(redo.interactable);
        // The redo button's tooltip is expected to name the undone action.
        Assert.Equal(": UndoDelete", redoButton.tooltip);

        redo.onClick.Invoke();
        Assert.Null(Level("Table/Box"));
        Assert.Null(pb_Selection.activeGameObject);
        Assert.False(redo.interactable);
        Assert.True(undo.interactable);
    }

    // The browser lists the shipped chair, imports a picture with its shared tags, finds it by
    // tag, hides it with the local filter, spawns the chair and deletes the picture file.
    [Fact]
    public void AssetBrowserListsImportsSearchesSpawnsAndDeletes()
    {
        pb_PrefabBrowser browser = pb_PrefabBrowser.instance;
        // The deleter goes on the browser's delete-button template before the import, so the
        // crate's entry found at the end has one in its children.
        browser.PrefabBrowserDeleteButton.AddComponent<ResourceDeleter>();
        // Single checks that the chair is listed exactly once before the import; the button is
        // fetched again after the import.
        pb_PrefabBrowserItemButton chair = Buttons(browser.Unknown).Single(b => b.asset.name == "Chair");

        // The "Wooden" tag for crate.png is written to a tag file and the manager destroyed, so
        // the tag can only reach the picture through the dropped file.
        GlobalTagManager.instance.Save("crate.png", new List<string> { "Wooden" });
        string tags = Path.Combine(dir, "globalTags.gtag");
        File.WriteAllBytes(tags, GlobalTagManager.instance.GetData());
        Object.DestroyImmediate(GlobalTagManager.instance.gameObject);
        // The tag file is passed as an extra file, which Import lists before the picture.
        Import(Path.Combine(dir, "crate.png"), Png(), tags);

        chair = Buttons(browser.Unknown).Single(b => b.asset.name == "Chair");
        pb_PrefabBrowserItemButton crate = Buttons(browser.Pictures).Single();
        Assert.Equal("crate.png", crate.asset.name);
        string copy = Path.Combine(Application.streamingAssetsPath, "crate.png");
        // The imported picture is expected as a copy in streaming assets, not at the dropped path.
        Assert.Equal(copy, crate.fullFilePath);

        // The lower-case "wood" has to match the "Wooden" tag; the chair, tagged "seat", is
        // hidden.
        browser.SearchFilter("wood");
        Assert.True(crate.gameObject.activeSelf);
        Assert.False(chair.gameObject.activeSelf);
        // The local filter hides the crate; toggling it a second time and clearing the search
        // shows the chair again.
        browser.ToggleLocals();
        Assert.False(crate.gameObject.activeSelf);
        browser.ToggleLocals();
        browser.SearchFilter("");
        Assert.True(chair.gameObject.activeSelf);

        chair.onClick.Invoke();
        GameObject spawned = pb_Selection.activeGameObject;
        Assert.Equal("Chair", spawned.name);
        Assert.Same(pb_Scene.instance.transform, spawned.transform.parent);
        // A spawned asset is placed at the SpawnPoint object, under the level root, and becomes
        // the selection.
        Assert.Equal(GameObject.Find("SpawnPoint").transform.position, spawned.transform.position);

        // The popup's Yes button is fetched before Delete, because the deleter asks first.
        Button yes = YesNo().yes;
        crate.GetComponentInChildren<ResourceDeleter>().Delete();
        yes.onClick.Invoke();
        EngineLoop.Frames(5);
        Assert.False(File.Exists(copy));
        Assert.Empty(Buttons(browser.Pictures));
        // After the delete, the copy in streaming assets, the Pictures entry and the name lookup
        // are all gone, while the chair is untouched.
        Assert.Null(browser.GetPrefabFromName("crate.png"));
        Assert.Contains(Buttons(browser.Unknown), b => b.asset.name == "Chair");

        // With name labels, a later upload keeps its own path; a bundle upload and a reload of the
        // shared or the local entries list each entry once and leave no label template behind.
        Ui("Label", browser.PrefabFileNameBadge = Ui("Name Badge", null), typeof(Text));
        // A name badge template with a Label text and a grid layout are added before a second
        // picture is imported.
        browser.gameObject.AddComponent<pb_GridLayoutGroup>();
        Import(Path.Combine(dir, "board.png"), Png());
        // The second upload must get its own path in streaming assets, not the crate's.
        Assert.Equal(Path.Combine(Application.streamingAssetsPath, "board.png"), Buttons(browser.Pictures).Single().fullFilePath);
        new GameObject("Upload").AddComponent<WebGLFileUploaderExample.Texture2DToMatExample>().prefabBrowser = browser;
        // The upload component gets two frames before the bundle is sent.
        EngineLoop.Frames(2);
        // A one-byte file named .assetbundle goes through the web upload, followed by a reload of
        // the shared and of the local entries.
        File.WriteAllBytes(Path.Combine(dir, "pack.assetbundle"), new byte[] { 1 });
        WebGLFileUploader.WebGLFileUploadManager.Upload(Path.Combine(dir, "pack.assetbundle"));
        EngineLoop.Frames(2);
        browser.Reload(true);
        EngineLoop.Frames(2);
        // Across Pictures and Unknown the shared reload lists board.png and Chair once each, in
        // that order.
        Assert.Equal(new[] { "board.png", "Chair" }, new[] { browser.Pictures, browser.Unknown }.SelectMany(Buttons).Select(b => b.asset.name));
        browser.Reload(false);
        EngineLoop.Frames(2);
        Assert.Equal("board.png", Buttons(browser.Pictures).Single().asset.name);
        Assert.DoesNotContain(SceneManager.GetActiveScene().GetRootGameObjects(), g => g.name == "New Game Object");
    }

    // In the web build a picture dropped on the page's upload area comes into the browser.
    [Fact]
    public void WebUploadedPictureComesIntoTheBrowser()
    {
        // The picture's object is expected as the first child of this root after the upload.
        new GameObject("uploaded objects");
        var upload = new GameObject("Upload").AddComponent<WebGLFileUploaderExample.Texture2DToMatExample>();
        upload.prefabBrowser = pb_PrefabBrowser.instance;
        EngineLoop.Frames(2);
        string picture = Path.Combine(dir, "web.png");
        File.WriteAllBytes(picture, Png());
        // An empty file dropped with it does not stop the picture.
        string empty = Path.Combine(dir, "empty.json");
        // A zero-length file is uploaded ahead of the picture in the same call.
        File.WriteAllBytes(empty, new byte[0]);

        WebGLFileUploader.WebGLFileUploadManager.Upload(empty, picture);
        EngineLoop.Frames(30);

        Texture texture = pb_PrefabBrowser.instance.GetPrefabFromName("web.png").GetComponent<RawImage>().texture;
        // The size (4, 2) can only come from the header that Png writes, since it carries no pixel
        // data.
        Assert.Equal((4, 2), (texture.width, texture.height));
        Assert.Equal("web.png", GameObject.Find("uploaded objects").transform.GetChild(0).name);
    }

    // The hierarchy lists the level, finds an entry by name, selects by click, shows a new
    // name and reparents by dropping one entry on another.
    [Fact]
    public void HierarchyListsSearchesSelectsRenamesAndReparents()
    {
        pb_Hierarchy hierarchy = pb_Hierarchy.instance;
        GameObject table = Level("Table"), box = Level("Table/Box"), lamp = Level("Lamp");
        // The root rows are named in capitals, TABLE and LAMP; the Box row under TABLE starts
        // inactive because TABLE is collapsed.
        Assert.Equal(new[] { "TABLE", "LAMP" }, hierarchy.inspectorScrollPanel.transform.Cast<Transform>().Select(t => t.name));
        Assert.False(Entry(box).activeSelf);
        // An entry opened by a click stays open when the list is rebuilt.
        Entry(table).GetComponent<ClickAction>().OnPointerClick(new PointerEventData(null) { clickCount = 1 });
        // The list is rebuilt after TABLE is opened by a click; the Box row must still be shown
        // after 30 frames.
        hierarchy.RebuildInspector();
        EngineLoop.Frames(30);
        Assert.True(Entry(box).activeSelf);

        // The search is given "BOX" in capitals and is expected to show the matching row.
        hierarchy.Search("BOX");
        EngineLoop.Frame();
        Assert.True(Entry(box).activeInHierarchy);

        Entry(box).GetComponent<ClickAction>().OnPointerClick(new PointerEventData(null) { clickCount = 1 });
        EngineLoop.Frame();
        Assert.Same(box, pb_Selection.activeGameObject);
        // The clicked row is marked with an Outline as well as selecting its object.
        Assert.NotNull(Entry(box).GetComponent<Outline>());

        box.AddComponent<RenameObject>().NewName = "Red box";
        hierarchy.RebuildInspector();
        EngineLoop.Frames(30);
        // The row shows the new name, in capitals, after a rebuild.
        Assert.Equal("RED BOX", Entry(box).GetComponentInChildren<Text>(true).text);

        // Drop(cell, item): the Lamp row is dropped on the Table row, so Lamp becomes a child of
        // Table and TABLE is the only root row left.
        Drop(Entry(table), Entry(lamp));
        EngineLoop.Frames(30);
        Assert.Same(table.transform, lamp.transform.parent);
        Assert.Equal(new[] { "TABLE" }, hierarchy.inspectorScrollPanel.transform.Cast<Transform>().Select(t => t.name));

        HierarchySorter sorter = hierarchy.inspectorScrollPanel.AddComponent<HierarchySorter>();
        // "Bottom" means sibling index 0 and "top" means the last index, e.g. childCount - 1.
        sorter.SendToBottom();
        Assert.Equal(0, sorter.transform.GetSiblingIndex());
        sorter.SendToTop();
        Assert.Equal(sorter.transform.parent.childCount - 1, sorter.transform.GetSiblingIndex());
    }

    // The inspector panels of the selected box: rename, video, positioner, grip offset (with
    // undo) and a picture dropped on the texture row.
    [Fact]
    public void InspectorPanelsEditTheSelectedObject()
    {
        GameObject box = Level("Table/Box");
        // The box gets a renderer with a material, so the dropped texture at the end has a
        // mainTexture to land on.
        box.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        box.AddComponent<RenameObject>();
        UnityEngine.Video.VideoPlayer video = box.AddComponent<UnityEngine.Video.VideoPlayer>();
        Positioner positioner = box.AddComponent<Positioner>();
        OffsetHolder grip = box.AddComponent<OffsetHolder>();
        pb_Selection.SetSelection(box);

        pb_RenameObjectEditor rename = Panel<pb_RenameObjectEditor>();
        rename.GetComponentInChildren<InputField>().text = "Red box";
        Press(rename, "Apply");
        Assert.Equal("Red box", box.GetComponent<RenameObject>().NewName);

        pb_VideoPlayerEditor player = Panel<pb_VideoPlayerEditor>();
        Press(player, "Play");
        // Play and Stop are pressed by their button labels, and isPlaying follows them.
        Assert.True(video.isPlaying);
        Press(player, "Stop");
        Assert.False(video.isPlaying);
        player.GetComponentInChildren<Toggle>().isOn = false;
        // Switching off the panel's toggle disables the VideoPlayer component.
        Assert.False(video.enabled);

        pb_PositionerEditor positions = Panel<pb_PositionerEditor>();
        box.transform.localPosition = new Vector3(1, 2, 3);
        // The button copies the current local position (1, 2, 3) into FinalPosition, and the
        // panel's Y field then reads "2".
        Press(positions, "Save Final Position");
        Assert.Equal(new Vector3(1, 2, 3), positioner.FinalPosition);
        Assert.Equal("2", Row<pb_Vector3Inspector>(positions, "FinalPosition").y.text);
        // The tolerance row is a string field; typing "0.2" has to end up as the float 0.2.
        Edit(Row<pb_StringInspector>(positions, "TolerancePos").input, "0.2");
        Assert.Equal(0.2f, positioner.TolerancePos);

        pb_Vector3Inspector offset = Row<pb_Vector3Inspector>(Panel<pb_OffsetHolderEditor>(), "Offset");
        Edit(offset.x, "0.1");
        Assert.Equal(new Vector3(0.1f, 0, 0), grip.Offset);
        // A grip offset typed into the panel is undone by the toolbar's Undo, back to zero.
        Toolbar("Undo").onClick.Invoke();
        Assert.Equal(Vector3.zero, grip.Offset);

        Import(Path.Combine(dir, "crate.png"), Png());
        GameObject cell = Panel<OnDraggedEventTexture>().gameObject;
        GameObject crate = Buttons(pb_PrefabBrowser.instance.Pictures).Single().gameObject;
        Drop(cell, crate);
        // The texture dropped on the row is the full-resolution one held by GlobalTextureHolder,
        // the same object on the cell, the material and under the recorded name.
        Texture texture = GlobalTextureHolder.instance.GetFullRes("crate.png");
        Assert.Same(texture, cell.GetComponent<RawImage>().texture);
        Assert.Equal("crate.png", box.GetComponent<ChangedTextureHolder>().textureName);
        Assert.Same(texture, box.GetComponent<MeshRenderer>().material.mainTexture);
        // The dragged browser entry is still in Pictures after the drop.
        Assert.Same(pb_PrefabBrowser.instance.Pictures.transform, crate.transform.parent);
    }

    // The visual offset panel puts the glove on the selected object at its grip; the pose the
    // trainer moves it to is saved as the grip offset when the offset editor is left.
    [Fact]
    public void VisualOffsetEditorSavesTheGlovePose()
    {
        GameObject hand = new GameObject("Glove");
        new GameObject("AttachPoint").transform.SetParent(hand.transform, false);
        // The glove the visual offset editor loads, with the AttachPoint child it is expected to
        // select.
        Resources.Register("OffsetEditorHand_WebGL", hand);
        Canvas offsetCanvas = Ui("Canvas_OffsetEditor", null, typeof(Canvas)).GetComponent<Canvas>();
        // The offset canvas starts disabled; the checks below expect it to swap with the main
        // Canvas while the glove is shown.
        offsetCanvas.enabled = false;
        Button done = Ui("Done", offsetCanvas.gameObject, typeof(Button)).GetComponent<Button>();
        GameObject box = Level("Table/Box");
        OffsetHolder grip = box.AddComponent<OffsetHolder>();
        grip.Offset = new Vector3(0, 0.1f, 0);
        box.AddComponent<VisualOffset>();
        pb_Selection.SetSelection(box);

        Press(Panel<pb_VisualOffsetEditor>(), "Edit Right offset");
        EngineLoop.Frames(10);
        Transform attach = pb_Selection.activeGameObject.transform;
        Assert.Equal("AttachPoint", attach.name);
        Assert.Same(box.transform, attach.parent);
        // The attach point is placed at the existing grip offset (0, 0.1, 0) under the box.
        Assert.Equal(new Vector3(0, 0.1f, 0), attach.localPosition);
        Assert.False(GameObject.Find("Canvas").GetComponent<Canvas>().enabled);
        Assert.True(offsetCanvas.enabled);

        attach.localPosition = new Vector3(0.05f, 0.2f, 0);
        attach.localRotation = Quaternion.Euler(0, 30, 0);
        done.onClick.Invoke();
        EngineLoop.Frames(3);
        Assert.Equal(new Vector3(0.05f, 0.2f, 0), grip.Offset);
        // The 30° yaw is read back from the grip with three decimal places of tolerance, since it
        // passes through a quaternion.
        Assert.Equal(30f, grip.Rotation.y, 3);
        // Searching inactive objects too shows that the glove's AttachPoint is destroyed, not only
        // hidden.
        Assert.Null(Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == "AttachPoint"));
        Assert.True(GameObject.Find("Canvas").GetComponent<Canvas>().enabled);
        Assert.False(offsetCanvas.enabled);
    }

    // A level object registered as a tool is picked in the tool dialog, a tool step makes its
    // ghost target, and a pose is copied from it onto another object.
    [Fact]
    public void ToolIsPickedGhostedAndItsPoseCopied()
    {
        GameObject lamp = Level("Lamp"), box = Level("Table/Box");
        // Mesh bounds from (-1, -1, -1) to (1, 3, 1) give size (2, 4, 2) and centre (0, 1, 0), the
        // box collider the ghost is expected to have.
        lamp.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(-1, -1, -1), new Vector3(1, 3, 1) } };
        lamp.AddComponent<MeshRenderer>();
        lamp.AddComponent<ToolGO>();
        ToolPositioner tools = ToolPositioner.instance;
        pb_ToolSelectorButton selector = pb_ToolSelectorButton.instance;
        GameObject picked = null;
        selector.OnSelected.AddListener(go => picked = go);
        selector.SelectToolWindow("Lamp");
        EngineLoop.Frame();
        pb_ToolDialog dialog = pb_ModalWindow.instance.contents.GetComponentInChildren<pb_ToolDialog>();
        // The dialog opens with the Lamp's line selected in the EventSystem.
        Assert.Same(dialog.selectedLine, EventSystem.current.currentSelectedGameObject);
        dialog.selectedLine.GetComponent<Button>().onClick.Invoke();
        dialog.saveButton.onClick.Invoke();
        Assert.Same(lamp, picked);
        Assert.False(pb_ModalWindow.IsVisible());

        ToolAction step = AddNode<ToolAction>();
        step.customToolHash = lamp.GetComponent<HashHolder>().Hash;
        // The step finds its tool only by the hash stored in customToolHash.
        Assert.Same(lamp, step.GetToolObject());
        GameObject ghost = tools.GetToolBlue(lamp);
        Assert.Equal("Lamp_blue", ghost.name);
        Assert.Same(tools.ToolParent, ghost.transform.parent);
        Assert.Equal(new Vector3(2, 4, 2), ghost.GetComponent<BoxCollider>().size);
        Assert.Equal(new Vector3(0, 1, 0), ghost.GetComponent<BoxCollider>().center);
        // Making the ghost also makes the tool's Rigidbody kinematic.
        Assert.True(lamp.GetComponent<Rigidbody>().isKinematic);
        Assert.True(tools.IsTool(lamp));

        new GameObject("Clipboard").AddComponent<TransformCopy>();
        EngineLoop.Frame();
        lamp.transform.localScale = new Vector3(2, 2, 2);
        // The copy keeps values, not the transform: after the lamp is destroyed, a paste still
        // gives its old position.
        TransformCopy.instance.Copy(lamp.transform);
        TransformCopy.instance.Paste(box.transform);
        Assert.Equal(lamp.transform.position, box.transform.position);
        Assert.Equal(new Vector3(2, 2, 2), box.transform.localScale);
        Vector3 copied = lamp.transform.position;
        Object.DestroyImmediate(lamp);
        box.transform.position = Vector3.zero;
        TransformCopy.instance.Paste(box.transform);
        Assert.Equal(copied, box.transform.position);
    }

    // A quiz saved from the quiz panel is listed by the quiz steps and shown when one runs.
    [Fact]
    public void QuizIsSavedAndShownAgain()
    {
        // The quizes folder must exist under streaming assets before the quiz is saved.
        Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "quizes"));
        GameObject panel = Ui("Quiz Panel", null);
        pb_SaveQuizButton save = panel.AddComponent<pb_SaveQuizButton>();
        save.dialogPrefab = DialogPrefab();
        save.type = Ui("Type", panel).AddComponent<Dropdown>();
        InputField[] texts = new[] { "Q", "A", "B", "C", "D" }.Select(n => Ui(n, panel).AddComponent<InputField>()).ToArray();
        (save.Q, save.A, save.B, save.C, save.D) = (texts[0], texts[1], texts[2], texts[3], texts[4]);
        Toggle[] right = new[] { "Ta", "Tb", "Tc", "Td" }.Select(n => Ui(n, panel).AddComponent<Toggle>()).ToArray();
        (save.Ta, save.Tb, save.Tc, save.Td) = (right[0], right[1], right[2], right[3]);
        save.timeout = Ui("Timeout", panel).AddComponent<Text>();
        save.Q.text = "Which is heavier?\nThink twice";
        save.B.text = "Lead";
        save.Tb.isOn = true;
        QuizAction step = AddNode<QuizAction>();

        save.OpenSavePanel();
        // The first name points into a folder that does not exist; afterwards no load is left
        // running and the panel is opened again for a plain name.
        SaveInDialog("missing/weights");
        Assert.False(LoadingManager.instance.isLoading);
        save.OpenSavePanel();
        EngineLoop.Frame();
        SaveInDialog("weights");
        Assert.False(LoadingManager.instance.isLoading);
        // The step's dropdown has exactly one option, "weights", without the .qiz extension, so
        // the failed save added none.
        Assert.Equal("weights", step.drop.options.Single().text);
        Assert.NotNull(FileDragAndDrop.instance.paretnObject.transform.Find("weights.qiz"));

        step.quizName = "weights";
        // The step runs when its first input is triggered by name; the question keeps its line
        // break and answers[1] is B.
        step.Triggered(step.inPuts[0].name);
        Assert.True(step.quizPanel.activeSelf);
        Assert.Equal("Which is heavier?\nThink twice", step.question.text);
        Assert.Equal("Lead", step.answers[1].text);
        step.answerToggles[1].isOn = true;
        // Answering with the right toggle on closes the quiz panel.
        step.Answer();
        Assert.False(step.quizPanel.activeSelf);
    }

    // The help editor toggles bold on the selection, takes the picked colours and saves the
    // note as a help asset of the browser.
    [Fact]
    public void HelpTextIsFormattedColouredAndSaved()
    {
        GameObject editor = Ui("Help Editor", null);
        // The field needs an Image: the background colour picked later is expected on it.
        TMP_InputField field = Ui("Text", editor, typeof(Image)).AddComponent<TMP_InputField>();
        field.textComponent = Ui("Shown", field.gameObject).AddComponent<TextMeshPro>();
        TextEditorHelper helper = editor.AddComponent<TextEditorHelper>();
        helper.inField = field;
        helper.TextColor = Ui("Text Swatch", editor).AddComponent<Image>();
        helper.TextColorBGHelper = Ui("Text Swatch Background", editor).AddComponent<Image>();
        helper.BackgroundColor = Ui("Background Swatch", editor).AddComponent<Image>();
        helper.colorPicker = Ui("Text Colour", editor).AddComponent<ColorPicker>();
        helper.colorPicker.onValueChanged.AddListener(_ => helper.SetTextColor());
        helper.colorPickerBG = Ui("Background Colour", editor).AddComponent<ColorPicker>();
        helper.colorPickerBG.onValueChanged.AddListener(_ => helper.SetBGColor());

        field.text = "Press the red button";
        // In "Press the red button" the range 10 to 20 is "red button", which gets wrapped in <b>
        // and </b>.
        Select(field, 10, 20);
        helper.BUTTON_Bold();
        Assert.Equal("Press the <b>red button</b>", field.text);
        // After "<b>" is inserted at 10, the same words span 13 to 23, and a second press removes
        // the tags.
        Select(field, 13, 23);
        helper.BUTTON_Bold();
        Assert.Equal("Press the red button", field.text);
        // A stray closing tag at the end of the text is dropped by its button.
        foreach ((string tag, Action press) in new (string, Action)[] { ("b", helper.BUTTON_Bold), ("i", helper.BUTTON_Italic), ("u", helper.BUTTON_Underline) })
        {
            field.text = "Press the red button</" + tag + ">";
            // The text is 24 characters long, "Press the red button" plus the 4 of "</b>"; the
            // selection runs backwards from 24 to 10 over the words and the stray tag.
            Select(field, 24, 10);
            press();
            Assert.Equal("Press the red button", field.text);
        }
        // A backwards selection from 5 to 0 covers "Press" for italics.
        Select(field, 5, 0);
        helper.BUTTON_Italic();
        Assert.Equal("<i>Press</i> the red button", field.text);
        helper.colorPicker.CurrentColor = Color.red;
        helper.colorPickerBG.CurrentColor = Color.blue;
        // Setting a picker's colour raises onValueChanged, whose listener passes it on to the text
        // or to the field's Image.
        Assert.Equal(Color.red, field.textComponent.color);
        Assert.Equal(Color.blue, field.GetComponent<Image>().color);

        SaveHelpButton save = new GameObject("Save Help").AddComponent<SaveHelpButton>();
        save.dialogPrefab = DialogPrefab();
        save.inField = field;
        save.OpenSavePanel();
        // The note is saved as note.hlp in streaming assets and shows up in the Helps panel with
        // its text and both colours.
        SaveInDialog("note");
        EngineLoop.Frames(30);
        Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "note.hlp")));
        GameObject note = Buttons(pb_PrefabBrowser.instance.Helps).Single().asset;
        Assert.Equal("note.hlp", note.name);
        Assert.Equal("<i>Press</i> the red button", note.GetComponent<TextMeshPro>().text);
        Assert.Equal(Color.red, note.GetComponent<TextMeshPro>().color);
        Assert.Equal(Color.blue, note.GetComponentInChildren<Image>(true).color);
    }

    // Twin objects get distinct ids; a loaded level finds each by its saved id even when its
    // pose changed, and a positioned part takes its saved pose from the node of that id.
    [Fact]
    public void TwinsKeepTheirOwnIdsThroughSaveAndLoad()
    {
        Transform table = Level("Table").transform;
        // Both objects are named Bolt under Table, so only their hashes can tell them apart.
        GameObject first = new GameObject("Bolt"), second = new GameObject("Bolt");
        first.transform.SetParent(table, false);
        second.transform.SetParent(table, false);
        first.AddComponent<Positioner>().FinalPosition = new Vector3(0, 0, 1);
        // Adding a HashHolder gives the object a hash at once, here a different one for each twin.
        string firstId = first.AddComponent<HashHolder>().Hash, secondId = second.AddComponent<HashHolder>().Hash;
        Assert.NotEqual(firstId, secondId);
        Assert.Same(second, HashingManager.instance.GetGOFromHash(secondId));

        first.transform.localPosition = new Vector3(0.3f, 0, 0);
        string json = pb_Scene.SaveLevel();
        pb_Scene.LoadLevel(json, false);
        // The bolts are found again by name in child order; each saved hash must lead to the bolt
        // in its own place, and the moved one keeps (0.3, 0, 0).
        GameObject[] bolts = Level("Table").transform.Cast<Transform>().Where(t => t.name == "Bolt").Select(t => t.gameObject).ToArray();
        Assert.Same(bolts[0], HashingManager.instance.GetGOFromHash(firstId));
        Assert.Same(bolts[1], HashingManager.instance.GetGOFromHash(secondId));
        Assert.Equal(new Vector3(0.3f, 0, 0), bolts[0].transform.localPosition);

        GameObject part = new GameObject("Bolt", typeof(Positioner));
        JSONPositioner positioner = part.AddComponent<JSONPositioner>();
        // A JSONPositioner gets a hash of its own as soon as it is added.
        Assert.False(string.IsNullOrEmpty(positioner.Hash));
        // The JSONPath "$..children[*]" visits child nodes at every depth; Single picks the one
        // node saved with the first bolt's hash.
        JToken node = JToken.Parse(json).SelectTokens("$..children[*]").Single(n => (string)n["hash"] == firstId);
        positioner.PassData(node.ToObject<SceneNode>(new JsonSerializer()));
        // Passing that node gives the new part both the saved local position and the saved
        // FinalPosition.
        Assert.Equal(new Vector3(0.3f, 0, 0), part.transform.localPosition);
        Assert.Equal(new Vector3(0, 0, 1), part.GetComponent<Positioner>().FinalPosition);
    }

    // An STL part is read into a positionable level object, an unreadable STEP file only
    // warns, and a model edit is saved and put onto the browser's model.
    [Fact]
    public void CadModelIsImportedAndModelEditsAreSaved()
    {
        string stl = "solid part\n facet normal 0 0 1\n  outer loop\n   vertex 0 0 0\n   vertex 1 0 0\n   vertex 0 1 0\n  endloop\n endfacet\nendsolid part\n";
        Object.FindObjectOfType<RuntimeCADLoader>().LoadUploadedModel(Encoding.ASCII.GetBytes(stl), "part.stl");
        GameObject part = Level("UploadedModel");
        // The facet's (0, 1, 0) corner comes out as (0, 0, 1): the loader swaps Y and Z.
        Assert.Equal(new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 0, 1) }, part.GetComponent<MeshFilter>().mesh.vertices);
        // The facet still faces along its normal (Z up there, Y up here) after the axis swap.
        Vector3[] v = part.GetComponent<MeshFilter>().mesh.vertices;
        int[] t = part.GetComponent<MeshFilter>().mesh.triangles;
        Assert.Equal(Vector3.up, Vector3.Cross(v[t[1]] - v[t[0]], v[t[2]] - v[t[0]]));
        // A binary STL of 21846 facets has more vertices than 16-bit indices reach.
        byte[] big = new byte[84 + 50 * 21846];
        BitConverter.GetBytes(21846).CopyTo(big, 80);
        Object.FindObjectOfType<RuntimeCADLoader>().LoadUploadedModel(big, "big.stl");
        // The big model is the level root's last child.
        Assert.Equal(65538, pb_Scene.instance.transform.Cast<Transform>().Last().GetComponent<MeshFilter>().mesh.vertices.Length);
        Assert.NotNull(part.GetComponent<Positioner>());
        Assert.NotNull(part.GetComponent<JSONPositioner>());

        Import(Path.Combine(dir, "part.stp"), Encoding.ASCII.GetBytes("ISO-10303-21;"));
        // The STEP file holds only its first line, and the popup title reports the model as
        // invalid.
        Assert.Equal("Invalid model", GameObject.Find("Canvas/Popup/Title").GetComponent<Text>().text);

        Import(Path.Combine(dir, "gear.obj"), Encoding.ASCII.GetBytes("o gear"));
        GameObject gear = pb_PrefabBrowser.instance.GetPrefabFromName("gear.obj");
        // The mesh the model package reads from the file.
        gear.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up } };
        GameObject main = new GameObject("Main Canvas"), editing = new GameObject("Model Editor Canvas");
        CanvasManager canvases = new GameObject("Canvases").AddComponent<CanvasManager>();
        Set(canvases, "mainCanvas", main);
        Set(canvases, "otherCanvases", new[] { editing });
        // The main canvas starts inactive; after the edits it is expected active and the model
        // editor canvas inactive.
        main.SetActive(false);
        ModelEditorLogicManager modelEditor = ModelEditorLogicManager.instance;
        // The model is edited and saved twice; each save goes onto the browser's model.
        for (int i = 1; i <= 2; i++)
        {
            Object.FindObjectOfType<RuntimeTriLibLoader>().LoadFromMemory(Encoding.ASCII.GetBytes("o gear"), "gear.obj", null, false, true);
            GameObject copy = modelEditor.currentModel;
            // Each load from memory gives the editor a new copy, not the browser's asset.
            Assert.NotSame(gear, copy);

            // Pass 1 moves vertex 1 to (0, 2, 1), pass 2 moves vertex 2 to (0, 2, 2); each save
            // must reach the browser's mesh.
            modelEditor.SetVertex(new List<int> { i }, new Vector3(0, 2, i));
            modelEditor.Save();
            // Removes gear.obj.mod from the working folder; the edit file checked after the loop
            // is the one in streaming assets.
            File.Delete("gear.obj.mod");
            EngineLoop.Frames(30);
            Assert.Equal(new Vector3(0, 2, i), gear.GetComponent<MeshFilter>().mesh.vertices[i]);
            // Unity's == reports a destroyed object as null, so this checks that saving destroyed
            // the copy being edited.
            Assert.True(copy == null);
        }
        Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "gear.obj.mod")));
        Assert.True(main.activeSelf);
        Assert.False(editing.activeSelf);
    }

    // Browser entries dropped on the belt's good and bad items, the panorama, a quiz picture
    // field, an object preview and a cell that takes nothing; the entries stay in the browser.
    [Fact]
    public void BrowserEntriesDroppedOnTheDropTargets()
    {
        Import(Path.Combine(dir, "crate.png"), Png());
        GameObject crate = Buttons(pb_PrefabBrowser.instance.Pictures).Single().gameObject;
        GameObject chair = Buttons(pb_PrefabBrowser.instance.Unknown).Single().gameObject;
        GameObject picture = crate.GetComponent<pb_PrefabBrowserItemButton>().asset;
        Texture texture = picture.GetComponent<RawImage>().texture;

        // Cell builds a DragAndDropCell with the given component; the good-item cell also needs an
        // image to show the dropped picture.
        OnDraggedBelt good = Cell<OnDraggedBelt>("Good Item");
        good.updateImage = Ui("Image", good.gameObject).AddComponent<RawImage>();
        Drop(good.gameObject, crate);
        Assert.Same(picture, ConveyorBeltManager.instance.SpawnGood);
        Assert.Same(texture, good.updateImage.texture);
        OnDraggedBelt bad = Cell<OnDraggedBelt>("Bad Item");
        bad.good = false;
        Drop(bad.gameObject, chair);
        // The bad list is private to ConveyorBeltManager and is read by its field name.
        bad.AddToBadSpawn();
        Assert.Equal(new[] { "Chair" }, Field<List<GameObject>>(ConveyorBeltManager.instance, "bad").Select(g => g.name));

        Drop(Cell<OnDraggedEvent>("Panorama").gameObject, crate);
        Assert.Same(GlobalTextureHolder.instance.GetFullRes("crate.png"), PanoramaManager.instance.texture);
        Assert.Equal("crate.png", PanoramaManager.instance.textureName);

        InputField quizPicture = Ui("Quiz Picture", null, typeof(InputField)).GetComponent<InputField>();
        quizPicture.gameObject.AddComponent<DragAndDropCell>();
        quizPicture.gameObject.AddComponent<OnDraggedQuizPicture>();
        EngineLoop.Frame();
        Drop(quizPicture.gameObject, crate);
        // Dropping a picture on the quiz picture field writes the asset's name into it.
        Assert.Equal("crate.png", quizPicture.text);

        GameObject previewCell = Ui("Preview", null, typeof(DragAndDropCell));
        GameObjectPreview preview = previewCell.AddComponent<GameObjectPreview>();
        preview.previewRoot = new GameObject("Preview Root").transform;
        // The preview component is disabled; only the object made under previewRoot is checked,
        // named Chair_preview with one child.
        preview.enabled = false;
        ObjectDroppedEvent dropped = previewCell.AddComponent<ObjectDroppedEvent>();
        dropped.NameText = Ui("Name", previewCell).AddComponent<Text>();
        Drop(previewCell, chair);
        EngineLoop.Frame();
        Assert.Equal("Chair", dropped.NameText.text);
        Assert.Equal("Chair_preview", preview.previewRoot.GetChild(0).name);
        Assert.Equal(1, preview.previewRoot.GetChild(0).childCount);

        OnDraggedCancel bin = Cell<OnDraggedCancel>("Bin");
        Drop(bin.gameObject, crate);
        // The bin cell holds no item after the drop, and both entries are still in their own
        // browser panels.
        Assert.Null(bin.GetComponent<DragAndDropCell>().GetItem());
        Assert.Same(pb_PrefabBrowser.instance.Pictures.transform, crate.transform.parent);
        Assert.Same(pb_PrefabBrowser.instance.Unknown.transform, chair.transform.parent);
    }

    // Panel toggles, the environment mode button, a sliding panel, window order, styles, the
    // dialog's file pattern and the small view switches.
    [Fact]
    public void EditorModesPanelsAndWindows()
    {
        GameObject canvas = GameObject.Find("Canvas");
        GameObject panel = GameObject.Find("Canvas/Hierarchy Panel");
        pb_PanelToggle toggle = Ui("Hierarchy Toggle", canvas, typeof(Button)).AddComponent<pb_PanelToggle>();
        toggle.panel = panel;
        EngineLoop.Frame();
        Color shown = toggle.GetComponent<Button>().colors.normalColor;
        toggle.DoToggle();
        Assert.False(panel.activeSelf);
        // A hidden panel's toggle shows its disabled colour as the normal colour; toggling back
        // restores the colour it had before.
        Assert.Equal(toggle.GetComponent<Button>().colors.disabledColor, toggle.GetComponent<Button>().colors.normalColor);
        toggle.DoToggle();
        Assert.True(panel.activeSelf);
        Assert.Equal(shown, toggle.GetComponent<Button>().colors.normalColor);

        pb_PanelToggleFixColor mode = Ui("Envir Mode", canvas, typeof(Button), typeof(Image)).AddComponent<pb_PanelToggleFixColor>();
        mode.panel = Ui("Side Panel", canvas);
        GameObject title = Ui("Window Title Bar", mode.panel);
        mode.panel.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 500);
        // The side panel is 300 × 500; with xDir it slides along X, so hiding it takes the width
        // to 0 over 60 frames and showing it restores (300, 500).
        mode.xDir = true;
        EngineLoop.Frame();
        pb_Selection.SetSelection(Level("Table/Box"));
        // Entering environment mode clears the selection and hides the Table; a second press shows
        // it again.
        mode.ModeSelectorToggle();
        Assert.Null(pb_Selection.activeGameObject);
        Assert.False(Level("Table").activeSelf);
        mode.ModeSelectorToggle();
        Assert.True(Level("Table").activeSelf);
        mode.DoShowHide();
        EngineLoop.Frames(60);
        Assert.Equal(0, mode.panel.GetComponent<RectTransform>().sizeDelta.x);
        Assert.False(title.activeSelf);
        mode.DoShowHide();
        EngineLoop.Frames(60);
        Assert.Equal(new Vector2(300, 500), mode.panel.GetComponent<RectTransform>().sizeDelta);
        Assert.True(title.activeSelf);

        pb_Window back = Ui("Back Window", canvas).AddComponent<pb_Window>();
        back.OnPointerDown(new PointerEventData(EventSystem.current));
        // Pressing on a window makes it the canvas's last child, which Unity UI draws on top, and
        // selects it.
        Assert.Equal(canvas.transform.childCount - 1, back.transform.GetSiblingIndex());
        Assert.Same(back.gameObject, EventSystem.current.currentSelectedGameObject);

        GameObject styled = Ui("Styled", null, typeof(Image));
        styled.SetActive(false);
        GameObject own = Ui("Own Style", styled, typeof(Image), typeof(pb_GUIStyleApplier));
        Ui("Label", styled, typeof(Text));
        // The style is set while the parent is inactive and is expected on activation: the plain
        // Text turns red, while the child with its own applier keeps white.
        styled.AddComponent<pb_GUIStyleApplier>().style = new pb_GUIStyle { color = Color.red };
        styled.SetActive(true);
        Assert.Equal(Color.red, styled.GetComponentInChildren<Text>().color);
        Assert.Equal(Color.white, own.GetComponent<Image>().color);

        string folder = Path.Combine(dir, "quizes");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "a.qiz"), "");
        File.WriteAllText(Path.Combine(folder, "b.json"), "");
        pb_FileDialog dialog = Object.Instantiate(DialogPrefab());
        dialog.isFileBrowser = true;
        dialog.SetDirectory(folder);
        // With the pattern "*.qiz" only a.qiz is listed, not b.json.
        dialog.gameObject.AddComponent<SetFileDialogFilePattern>().pattern = "*.qiz";
        EngineLoop.Frames(2);
        Assert.Equal(new[] { "a.qiz" }, dialog.scrollContent.GetComponentsInChildren<Text>().Select(t => t.text));

        PanoramaAR view = new GameObject("Panorama AR").AddComponent<PanoramaAR>();
        string shownView = "";
        (view.onAr, view.onPanorama) = (new UnityEngine.Events.UnityEvent(), new UnityEngine.Events.UnityEvent());
        view.onAr.AddListener(() => shownView = "AR");
        view.onPanorama.AddListener(() => shownView = "panorama");
        view.OnValueChanged(true);
        Assert.Equal("AR", shownView);
        view.OnValueChanged(false);
        Assert.Equal("panorama", shownView);

        bool fullScreen = Screen.fullScreen;
        new GameObject("Fullscreen").AddComponent<ToggleFullscreen>().Toggle();
        Assert.NotEqual(fullScreen, Screen.fullScreen);

        TurnOffImages images = Ui("Images", null, typeof(Image)).AddComponent<TurnOffImages>();
        Ui("Child", images.gameObject, typeof(Text));
        images.TurnOff();
        Assert.All(images.GetComponentsInChildren<Graphic>(), g => Assert.False(g.enabled));

        UIShadowEdit shadow = Ui("Shadowed", null, typeof(Text)).AddComponent<UIShadowEdit>();
        EngineLoop.Frame();
        // "2,5;-2" uses a comma for the decimal point and a semicolon between x and y, so the
        // distance is (2.5, -2).
        shadow.SetShadowEffect("2,5;-2");
        Assert.Equal(new Vector2(2.5f, -2), shadow.GetComponent<Shadow>().effectDistance);
        shadow.ToggleShadow();
        // The shadow toggle is expected to set the distance to (-1, 1).
        Assert.Equal(new Vector2(-1, 1), shadow.GetComponent<Shadow>().effectDistance);
    }

    // An STL and a glTF (glb) model dropped on the window come into the browser with their meshes,
    // mirrored into the engine's left-handed axes; the glTF node's placement is applied.
    [Fact]
    public void DroppedStlAndGltfModelsBringTheirMeshes()
    {
        Import(Path.Combine(dir, "wedge.stl"), Encoding.ASCII.GetBytes("solid w\nfacet normal 0 0 1\nouter loop\nvertex 0 0 0\nvertex 1 0 0\nvertex 0 1 0\nendloop\nendfacet\nendsolid w\n"));
        Gltf.ModelRoot gltf = Gltf.ModelRoot.CreateModel();
        Gltf.Accessor positions = gltf.CreateAccessor();
        // Three VEC3 float positions, 36 bytes, for the single triangle.
        byte[] points = new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0 }.SelectMany(BitConverter.GetBytes).ToArray();
        positions.SetVertexData(gltf.UseBufferView(points), 0, 3, Gltf.DimensionType.VEC3, Gltf.EncodingType.FLOAT, false);
        Gltf.Mesh mesh = gltf.CreateMesh("tri");
        mesh.CreatePrimitive().SetVertexAccessor("POSITION", positions);
        Gltf.Node node = gltf.UseScene(0).CreateNode("tri");
        node.Mesh = mesh;
        node.LocalMatrix = System.Numerics.Matrix4x4.CreateTranslation(0, 0, 2);
        Import(Path.Combine(dir, "tri.glb"), gltf.WriteGLB().ToArray());

        Vector3[] Vertices(string name) => pb_PrefabBrowser.instance.GetPrefabFromName(name).GetComponent<MeshFilter>().sharedMesh.vertices;
        // The STL goes through the browser import: X is negated, so (1, 0, 0) becomes (-1, 0, 0),
        // unlike the Y/Z swap of the CAD loader.
        Assert.Equal(new[] { Vector3.zero, new Vector3(-1, 0, 0), new Vector3(0, 1, 0) }, Vertices("wedge.stl"));
        // The node's translation (0, 0, 2) is applied to the glb vertices and X is negated, so (1,
        // 0, 0) becomes (-1, 0, 2).
        Assert.Equal(new[] { new Vector3(0, 0, 2), new Vector3(-1, 0, 2), new Vector3(0, 1, 2) }, Vertices("tri.glb"));
    }

    // A dropped MP3 sound comes into the browser decoded into its clip.
    [Fact]
    public void DroppedMp3SoundIsDecoded()
    {
        // Ten silent MPEG-1 Layer III frames, 48 kHz mono at 32 kbit/s: 96 bytes of 1152 samples each.
        byte[] mp3 = new byte[96 * 10];
        // An MPEG-1 Layer III frame takes 144 × 32000 / 48000 = 96 bytes without padding, so each
        // frame header starts 96 bytes after the last.
        for (int i = 0; i < mp3.Length; i += 96)
            new byte[] { 0xFF, 0xFB, 0x14, 0xC0 }.CopyTo(mp3, i);
        Import(Path.Combine(dir, "beep.mp3"), mp3);

        AudioClip clip = pb_PrefabBrowser.instance.GetPrefabFromName("beep.mp3").GetComponent<AudioSource>().clip;
        // Ten frames of 1152 samples give 11520 samples of a 48 kHz mono clip.
        Assert.Equal((48000, 1, 10 * 1152), (clip.frequency, clip.channels, clip.samples));
    }

    /// <summary>
    /// Leaves the editor for the menu with the exit button.
    /// </summary>
    static void Exit()
    {
        pb_OpenSceneButton exit = new GameObject("Exit").AddComponent<pb_OpenSceneButton>();
        exit.scene = "Menu";
        exit.OpenScene();
        EngineLoop.Frame();
        // Build index 0 is the menu scene the constructor starts from.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    static Button Toolbar(string name)
    {
        // A name such as "Undo" gives the path "Canvas/Undo Button"; GameObject.Find returns null
        // for a missing button, and GetComponent then fails.
        return GameObject.Find("Canvas/" + name + " Button").GetComponent<Button>();
    }

    /// <summary>
    /// A file dialog prefab as the editor's canvas holds it.
    /// </summary>
    static pb_FileDialog DialogPrefab()
    {
        // The built object is not instantiated here; callers hand it over as dialogPrefab, or
        // instantiate it themselves as the file pattern check does.
        GameObject go = Ui("File Dialog", null);
        pb_FileDialog dialog = go.AddComponent<pb_FileDialog>();
        dialog.scrollContent = Ui("Scroll Content", go);
        dialog.saveButton = Ui("Save", go).AddComponent<Button>();
        dialog.cancelButton = Ui("Cancel", go).AddComponent<Button>();
        dialog.fileInputField = Ui("File Name", go).AddComponent<InputField>();
        dialog.directoryCrumbsField = Ui("Directory", go).AddComponent<InputField>();
        GameObject row = Ui("Row", null, typeof(Button));
        Ui("Label", row, typeof(Text));
        // The row template has a Label text, which the file pattern check reads back from the
        // scroll content.
        dialog.rowButtonPrefab = row.AddComponent<pb_SaveDialogButton>();
        return dialog;
    }

    /// <summary>
    /// Types the name into the open dialog and presses its Save button.
    /// </summary>
    static void SaveInDialog(string name)
    {
        // Only a dialog already opened in the modal window is found, inactive or not, so callers
        // call OpenSavePanel first.
        pb_FileDialog dialog = pb_ModalWindow.instance.contents.GetComponentInChildren<pb_FileDialog>(true);
        Assert.True(pb_ModalWindow.IsVisible());
        // One frame passes before the name is typed; the modal must be hidden again once Save is
        // pressed.
        EngineLoop.Frame();
        dialog.fileInputField.text = name;
        dialog.saveButton.onClick.Invoke();
        Assert.False(pb_ModalWindow.IsVisible());
    }

    /// <summary>
    /// The part of the inspector that the selection opened.
    /// </summary>
    static T Panel<T>() where T : Component
    {
        // GetComponentInChildren skips inactive objects and gives null when no such panel is open.
        return Object.FindObjectOfType<pb_Inspector>().panel.GetComponentInChildren<T>();
    }

    static T Row<T>(pb_ComponentEditor panel, string member) where T : pb_TypeInspector
    {
        // Single throws unless exactly one row, active or not, has that member name.
        return panel.GetComponentsInChildren<T>(true).Single(r => r.memberName == member);
    }

    static void Press(Component panel, string label)
    {
        // Buttons are matched by the text of their label; one without a Text is skipped through
        // ?., and Single throws on none or several.
        panel.GetComponentsInChildren<Button>(true).Single(b => b.GetComponentInChildren<Text>(true)?.text == label).onClick.Invoke();
    }

    /// <summary>
    /// Selects text from the anchor to the caret.
    /// </summary>
    static void Select(TMP_InputField field, int anchor, int caret)
    {
        // A caret before the anchor gives a backwards selection, as in the help text checks.
        field.selectionStringAnchorPosition = anchor;
        field.selectionStringFocusPosition = caret;
    }

    static T Cell<T>(string name) where T : Component
    {
        return Ui(name, null, typeof(DragAndDropCell)).AddComponent<T>();
    }

    /// <summary>
    /// A node of that step type added to the course graph.
    /// </summary>
    static T AddNode<T>() where T : ActionObject
    {
        // The prefab is picked by the step type's name, e.g. "QuizAction" for QuizAction; Single
        // throws if none or several are named so.
        return Controller.Instance.AddAction(Controller.Instance.actionPrefabs.Single(p => p.name == typeof(T).Name), "").GetComponent<T>();
    }

    /// <summary>
    /// Drops the dragged item's object on the cell, as the pointer does.
    /// </summary>
    static void Drop(GameObject cell, GameObject item)
    {
        // ExecuteEvents.Execute calls the drop handlers on that object only, not on its parents.
        ExecuteEvents.Execute(cell, new PointerEventData(EventSystem.current) { pointerDrag = item }, ExecuteEvents.dropHandler);
    }

    /// <summary>
    /// The hierarchy entry of a level object.
    /// </summary>
    static GameObject Entry(GameObject go)
    {
        // Inactive rows are searched too, so the rows of collapsed parents are found.
        return pb_Hierarchy.instance.inspectorScrollPanel.GetComponentsInChildren<ReferenceSaver>(true).Single(r => r.Reference == go).gameObject;
    }

    static List<pb_PrefabBrowserItemButton> Buttons(GameObject panel)
    {
        // Only direct children of the panel count; Where(b => b) drops the children without an
        // item button.
        return panel.transform.Cast<Transform>().Select(t => t.GetComponent<pb_PrefabBrowserItemButton>()).Where(b => b).ToList();
    }

    /// <summary>
    /// Drops files from outside the editor on it and waits for the browser to list them.
    /// </summary>
    static void Import(string path, byte[] data, params string[] more)
    {
        File.WriteAllBytes(path, data);
        // The extra files come first in the list and the main file last; the drop point (-1, -1)
        // is passed with them.
        FileDragAndDrop.instance.OnFiles(more.Append(path).ToList(), new B83.Win32.POINT { x = -1, y = -1 });
        // 30 frames are left for the import to finish before the browser is checked.
        EngineLoop.Frames(30);
    }

    /// <summary>
    /// The start of a 4x2 PNG file.
    /// </summary>
    static byte[] Png()
    {
        // The bytes are the PNG signature and the opening of the IHDR chunk, with no pixel data.
        return new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 4, 0, 0, 0, 2, 8, 6, 0, 0, 0 };
    }

    /// <summary>
    /// The yes/no popup of the editor's canvas.
    /// </summary>
    static (Button yes, Button no) YesNo()
    {
        YesNoPopupManager popup = Object.FindObjectOfType<YesNoPopupManager>();
        // An existing popup is reused; its private button fields are read by name.
        if (popup)
            return (Field<Button>(popup, "yesButton"), Field<Button>(popup, "noButton"));
        // The buttons are looked up while the window is hidden, so they are not in it.
        popup = Ui("Yes No Popup", null).AddComponent<YesNoPopupManager>();
        Set(popup, "popupWindow", Ui("Window", popup.gameObject));
        Set(popup, "titleUi", Ui("Title", popup.gameObject).AddComponent<Text>());
        Set(popup, "textUi", Ui("Text", popup.gameObject).AddComponent<Text>());
        foreach (string name in new[] { "yesButton", "noButton" })
        {
            GameObject button = Ui(name, popup.gameObject, typeof(Button));
            Ui("Label", button, typeof(Text));
            Set(popup, name, button.GetComponent<Button>());
        }
        // The second call finds the popup built here and returns its buttons through the first
        // branch.
        return YesNo();
    }
}
