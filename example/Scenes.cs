using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GILES;
using GILES.Interface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The engine's part of the two scenes: what scene 0 (the menu) and scene 1 (the course scene) hold,
/// made from the project's own classes with the fields the scenes set.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene(0, "Menu", BuildMenu);
        EngineLoop.RegisterScene(1, "Course", BuildCourse);
    }

    /// <summary>
    /// The menu: the session (kept across loads, made once), the language and the course opener.
    /// </summary>
    public static void BuildMenu()
    {
        if (!UnityEngine.Object.FindObjectOfType<SavedUser>())
            new GameObject("SavedUser").AddComponent<SavedUser>();
        GameObject menu = new GameObject("Menu", typeof(LanguageSelector), typeof(Localization_SOURCE), typeof(MenuLoadScene), typeof(TutorialLoader));
        menu.AddComponent<MenuLoadSceneWebGL>().selectorWindow = Ui("Open Window", null, typeof(pb_FileDialog)).GetComponent<pb_FileDialog>();
    }

    /// <summary>
    /// The course scene: the level root, the managers, the asset import, the loader of the course
    /// handed over from the menu, the node graph with one node prefab per step type, and the
    /// trainee's start canvas and replay by gaze.
    /// </summary>
    public static void BuildCourse()
    {
        new GameObject("Level Editor SceneGraph Root").AddComponent<pb_Scene>();
        new GameObject("SpawnPoint");

        GameObject canvas = Ui("Canvas", null, typeof(Canvas));
        GameObject managers = new GameObject("Managers", typeof(HashingManager), typeof(UserStatManager), typeof(ConveyorBeltManager),
            typeof(GlobalTextureHolder), typeof(PanoramaManager), typeof(LanguageSelector), typeof(Localization_SOURCE));
        Set(managers.AddComponent<LoadingManager>(), "loadingWindow", Ui("Loading", canvas, typeof(Image)));
        GameObject popup = Ui("Popup", canvas, typeof(Image));
        PopupManager popups = managers.AddComponent<PopupManager>();
        Set(popups, "popupWindow", popup);
        Set(popups, "titleUi", Ui("Title", popup, typeof(Text)).GetComponent<Text>());
        Set(popups, "textUi", Ui("Text", popup, typeof(Text)).GetComponent<Text>());
        popup.SetActive(false);

        GameObject imported = new GameObject("Imported Files");
        imported.SetActive(false);
        new GameObject("FileDragAndDrop").AddComponent<FileDragAndDrop>().paretnObject = imported;
        new GameObject("RuntimeTriLibLoader").AddComponent<RuntimeTriLibLoader>();
        GameObject browserPanel = Ui("Prefab Browser", canvas);
        pb_PrefabBrowser browser = browserPanel.AddComponent<pb_PrefabBrowser>();
        foreach (string panel in new[] { "Models", "Videos", "Pictures", "Sounds", "Helps", "Unknown", "Scripts" })
        {
            typeof(pb_PrefabBrowser).GetField(panel).SetValue(browser, Ui(panel, browserPanel));
            typeof(pb_PrefabBrowser).GetField("G" + panel).SetValue(browser, Ui("G" + panel, browserPanel));
        }
        browser.PrefabBrowserDeleteButton = Prefab(Ui("Delete", null, typeof(Image), typeof(Button)));
        new GameObject("Hierarchy").AddComponent<pb_Hierarchy>().inspectorScrollPanel = Ui("Hierarchy Panel", canvas);

        GameObject stage = Ui("Stage Window", canvas, typeof(CanvasGroup));
        GameObject nodes = Ui("UIParent", stage);
        GameObject graph = new GameObject("Controller");
        graph.SetActive(false);
        LineDrawer lines = graph.AddComponent<LineDrawer>();
        lines.canvas = canvas.GetComponent<Canvas>();
        lines.UIParent = nodes;
        lines.linePrefab = Prefab(Ui("Line", null, typeof(UILineRenderer)));
        Controller controller = graph.AddComponent<Controller>();
        controller.UIParent = nodes;
        controller.StageWindow = stage.GetComponent<CanvasGroup>();
        controller.AddNodeDropdown = Ui("Add Node", stage, typeof(Dropdown)).GetComponent<Dropdown>();
        controller.actionPrefabs = NodePrefabs();
        graph.SetActive(true);

        // The inspector and the button look its panels copy; the add-node menu with the node types,
        // the stage toggle and zoom (under the editor camera and event system); the model editor
        // with the CAD loader and the canvas it swaps with the editor's.
        Ui("SaveButton", new GameObject("DoNOTDelete"), typeof(Image));
        new GameObject("Inspector").AddComponent<pb_Inspector>().panel = Ui("Inspector Panel", canvas);
        controller.AddNodeDropdown.AddOptions(controller.actionPrefabs.Select(p => p.name).ToList());
        controller.AddNodeDropdown.onValueChanged.AddListener(controller.AddAction);
        Ui("Stage Manager", canvas, typeof(Toggle), typeof(pb_StageManagerButton)).GetComponent<Toggle>().isOn = true;
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem));
        canvas.AddComponent<GraphicRaycaster>();
        nodes.AddComponent<Image>();
        ScrollScaler zoom = nodes.AddComponent<ScrollScaler>();
        zoom.window = controller.StageWindow;
        zoom.scrollRect = stage.AddComponent<ScrollRect>();
        zoom.scrollRect.content = (RectTransform)nodes.transform;
        new GameObject("Model Editor", typeof(RuntimeCADLoader), typeof(ModelEditorLogicManager));
        GameObject modelCanvas = Ui("Model Editor Canvas", null, typeof(Canvas));
        modelCanvas.SetActive(false);
        CanvasManager canvases = new GameObject("CanvasManager").AddComponent<CanvasManager>();
        Set(canvases, "mainCanvas", canvas);
        Set(canvases, "otherCanvases", new[] { modelCanvas });

        StartCanvas start = Ui("Start Canvas", canvas).AddComponent<StartCanvas>();
        start.canvas = Ui("Welcome Window", start.gameObject, typeof(Image));
        start.text = Ui("Welcome", start.canvas, typeof(Text)).GetComponent<Text>();

        GameObject restart = new GameObject("Restart Target");
        restart.SetActive(false);
        new GameObject("Gaze Restarter").AddComponent<GazeRestarter>().restartTarget = restart;

        new GameObject("LevelEditorOnLoaded").AddComponent<LevelEditorOnLoaded>();
    }

    /// <summary>
    /// One prefab per step type, the start node first: a window with its title bar, status light,
    /// comment, input and output connectors, and a child widget for each widget field its type has.
    /// </summary>
    public static List<GameObject> NodePrefabs()
    {
        GameObject waiterInput = Prefab(Ui("Input", null, typeof(Image)));
        GameObject zone = Prefab(new GameObject("Trigger Zone", typeof(MeshRenderer), typeof(BoxCollider), typeof(TriggerActionHelper)));
        return new List<GameObject>
        {
            Node<StartAction>(2, 3, start =>
            {
                // The good and bad outputs show only in quality courses.
                GameObject quality = Field<GameObject>(start, "QualityOutput");
                start.outPuts[1].transform.SetParent(quality.transform, false);
                start.outPuts[2].transform.SetParent(quality.transform, false);
                quality.SetActive(false);
            }),
            Node<GameObjectAction>(0, 1),
            Node<PositionAction>(2, 1),
            Node<HoldPositionAction>(2, 1),
            Node<MoveAction>(1, 1),
            Node<RotateAction>(1, 1),
            Node<ToolAction>(1, 1),
            Node<HoldToolAction>(1, 1),
            Node<RealToolAction>(1, 1),
            Node<CheckAction>(1, 1, check =>
                check.gop.gameObject.AddComponent<ObjectDroppedEvent>().NameText = Ui("Name", check.gop.gameObject, typeof(Text)).GetComponent<Text>()),
            Node<TriggerAction>(1, 1, trigger => trigger.triggerPrefab = zone),
            Node<ShowHideAction>(1, 1),
            Node<WeldAction>(2, 1),
            Node<WaiterAction>(0, 1, waiter => waiter.inputPrefab = waiterInput),
            Node<CollectorAction>(2, 1, collector =>
            {
                collector.addItems.collector = collector;
                collector.addItems.actionSlotPrefab = Prefab(Slot("Action Slot"));
                collector.addItems.gameObjectSlotPrefab = Prefab(Slot("Object Slot"));
                collector.addItems.Count = Ui("Count", collector.addItems.gameObject);
                collector.addItems.textfield = Ui("Count Text", collector.addItems.gameObject, typeof(Text)).GetComponent<Text>();
                // A new collector comes with its first slot.
                collector.addItems._AddButton();
            }),
            Node<SoundAction>(1, 1),
            Node<QuizAction>(1, 1, quiz => quiz.quizPanel.SetActive(false)),
            Node<CountdownAction>(1, 1),
            Node<LedAction>(1, 1),
            Node<BeltSetterAction>(1, 1),
            Node<VoiceAction>(1, 1),
            Node<FinishAction>(1, 0),
        };
    }

    static GameObject Node<T>(int inputs, int outputs, Action<T> extra = null) where T : ActionObject
    {
        GameObject node = Ui(typeof(T).Name, null);
        node.SetActive(false);
        node.AddComponent<Image>();
        node.AddComponent<MouseDragBehaviour>();
        node.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        Ui("Text", Ui("Window Title Bar", node, typeof(Image)), typeof(Text)).GetComponent<Text>().text = typeof(T).Name;
        GameObject comment = Ui("Comment", node);
        NodeComment nodeComment = comment.AddComponent<NodeComment>();
        nodeComment.displayText = Ui("Display", comment, typeof(Text)).GetComponent<Text>();
        nodeComment.inputField = Ui("Input", comment, typeof(InputField)).GetComponent<InputField>();

        T action = node.AddComponent<T>();
        action.action = typeof(T).Name;
        action.statusImg = Ui("Status", node, typeof(Image)).GetComponent<Image>();
        action.inPuts = Enumerable.Range(0, inputs).Select(i => Ui("In " + i, node, typeof(Image))).ToList();
        action.outPuts = Enumerable.Range(0, outputs).Select(i => Ui("Out " + i, node, typeof(Image))).ToList();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (field.DeclaringType != typeof(ActionObject) && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.Name.EndsWith("Prefab")
                && Widget(field.FieldType, field.Name, node) is object widget)
                field.SetValue(action, widget);
        extra?.Invoke(action);
        return Prefab(node);
    }

    /// <summary>
    /// A collector slot: its drop area, and the hidden part that opens its object slot.
    /// </summary>
    static GameObject Slot(string name)
    {
        GameObject slot = Ui(name, null);
        Ui("Drop Area", slot, typeof(Image), typeof(DropArea));
        Ui("ExtendButton", Ui("ExtendGO", slot), typeof(Image)).transform.parent.gameObject.SetActive(false);
        return slot;
    }

    /// <summary>
    /// A child object for a widget field (arrays get one per element); null for other fields.
    /// </summary>
    static object Widget(Type type, string name, GameObject node)
    {
        if (type == typeof(GameObject))
            return Ui(name, node);
        if (typeof(Component).IsAssignableFrom(type))
            return Ui(name, node, type).GetComponent(type);
        if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()))
        {
            Array widgets = Array.CreateInstance(type.GetElementType(), 4);
            for (int i = 0; i < widgets.Length; i++)
                widgets.SetValue(Widget(type.GetElementType(), name + " " + i, node), i);
            return widgets;
        }
        return null;
    }

    /// <summary>
    /// Takes an object out of the scene as a prefab (Instantiate copies it back in).
    /// </summary>
    static GameObject Prefab(GameObject go)
    {
        go.SetActive(false);
        Resources.Register("Scene Prefabs/" + go.name, go);
        go.SetActive(true);
        return go;
    }

    public static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent)
            go.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
            go.AddComponent(type);
        return go;
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

    public static void Set(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
