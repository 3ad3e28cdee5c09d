/*
 * Builds both scenes in code from the project's own components and registers them with EngineLoop
 * under indexes 0 and 1, so that SceneManager.LoadScene can rebuild them. BuildCourse creates the
 * managers and UI, then hands NodePrefabs' list to the graph Controller, and finally calls
 * NodeWidgets to put a PrefabCalls on each node prefab. Each PrefabCalls runs TitleCalls and, when
 * its type has an entry, the matching WidgetCalls action; that step creates missing widgets and
 * adds listeners. Ui, Child, Field and Set are the shared helpers: Ui makes RectTransform objects,
 * Child finds or makes a named widget, and Field and Set reach fields by reflection, public or
 * not.
 */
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
    /// <summary>
    /// Program calls this before SceneManager.LoadScene(0), so both builders are known before the
    /// first scene is built.
    /// </summary>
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
        // The check means a menu rebuilt after returning from the course finds the existing
        // SavedUser and makes no second one.
        if (!UnityEngine.Object.FindObjectOfType<SavedUser>())
            new GameObject("SavedUser").AddComponent<SavedUser>();
        GameObject menu = new GameObject("Menu", typeof(LanguageSelector), typeof(Localization_SOURCE), typeof(MenuLoadScene), typeof(TutorialLoader));
        // The dialog gets no parent, so it sits at the scene root rather than under the menu
        // object.
        menu.AddComponent<MenuLoadSceneWebGL>().selectorWindow = Ui("Open Window", null, typeof(pb_FileDialog)).GetComponent<pb_FileDialog>();
    }

    /// <summary>
    /// The course scene: the level root, the managers, the asset import, the loader of the course
    /// handed over from the menu, the node graph with one node prefab per step type, and the
    /// trainee's start canvas and replay by gaze.
    /// </summary>
    public static void BuildCourse()
    {
        // Program's Print walks this root's children as the level's objects.
        new GameObject("Level Editor SceneGraph Root").AddComponent<pb_Scene>();
        new GameObject("SpawnPoint");

        GameObject canvas = Ui("Canvas", null, typeof(Canvas));
        GameObject managers = new GameObject("Managers", typeof(HashingManager), typeof(UserStatManager), typeof(ConveyorBeltManager),
            typeof(GlobalTextureHolder), typeof(PanoramaManager), typeof(LanguageSelector), typeof(Localization_SOURCE));
        // Set writes the field by name through reflection, so fields that are not public can be
        // filled too; a misspelt name makes GetField return null and the call throw.
        Set(managers.AddComponent<LoadingManager>(), "loadingWindow", Ui("Loading", canvas, typeof(Image)));
        GameObject popup = Ui("Popup", canvas, typeof(Image));
        PopupManager popups = managers.AddComponent<PopupManager>();
        Set(popups, "popupWindow", popup);
        Set(popups, "titleUi", Ui("Title", popup, typeof(Text)).GetComponent<Text>());
        Set(popups, "textUi", Ui("Text", popup, typeof(Text)).GetComponent<Text>());
        // The popup is hidden only after its title and text children exist; Ui builds children the
        // same way whether or not the parent is active.
        popup.SetActive(false);

        GameObject imported = new GameObject("Imported Files");
        // Anything later parented under this inactive object is inactive in the hierarchy, so
        // imported files stay out of view.
        imported.SetActive(false);
        new GameObject("FileDragAndDrop").AddComponent<FileDragAndDrop>().paretnObject = imported;
        new GameObject("RuntimeTriLibLoader").AddComponent<RuntimeTriLibLoader>();
        GameObject browserPanel = Ui("Prefab Browser", canvas);
        pb_PrefabBrowser browser = browserPanel.AddComponent<pb_PrefabBrowser>();
        foreach (string panel in new[] { "Models", "Videos", "Pictures", "Sounds", "Helps", "Unknown", "Scripts" })
        {
            // For each panel name two fields are filled, for example "Models" sets the browser's
            // Models and GModels fields, each with its own child panel.
            typeof(pb_PrefabBrowser).GetField(panel).SetValue(browser, Ui(panel, browserPanel));
            typeof(pb_PrefabBrowser).GetField("G" + panel).SetValue(browser, Ui("G" + panel, browserPanel));
        }
        browser.PrefabBrowserDeleteButton = Prefab(Ui("Delete", null, typeof(Image), typeof(Button)));
        new GameObject("Hierarchy").AddComponent<pb_Hierarchy>().inspectorScrollPanel = Ui("Hierarchy Panel", canvas);

        GameObject stage = Ui("Stage Window", canvas, typeof(CanvasGroup));
        GameObject nodes = Ui("UIParent", stage);
        GameObject graph = new GameObject("Controller");
        // Components added to an inactive object do not wake until it is activated, so
        // Controller's Awake waits for the fields set up to the activation a few lines down.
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
        // From here Controller and LineDrawer wake with UIParent, StageWindow, the line prefab and
        // the node prefabs already set.
        graph.SetActive(true);

        // The inspector and the button look its panels copy; the toolbar's delete, undo and redo
        // buttons; the add-node menu with the node types,
        // the stage toggle and zoom (under the editor camera and event system); the model editor
        // with the CAD loader and the canvas it swaps with the editor's.
        Ui("SaveButton", new GameObject("DoNOTDelete"), typeof(Image));
        pb_Inspector inspector = new GameObject("Inspector").AddComponent<pb_Inspector>();
        inspector.panel = Ui("Inspector Panel", canvas);
        // The inspector stands at the right, beside the view.
        ((RectTransform)inspector.panel.transform).anchoredPosition = new Vector2(800, 0);
        Button delete = Ui("Delete Button", canvas, typeof(Button), typeof(pb_DeleteButton)).GetComponent<Button>();
        // The toolbar buttons get their handlers in code; each button's own component supplies the
        // method.
        delete.onClick.AddListener(delete.GetComponent<pb_DeleteButton>().DoDelete);
        Button undo = Ui("Undo Button", canvas, typeof(Button), typeof(pb_UndoButton)).GetComponent<Button>();
        undo.onClick.AddListener(undo.GetComponent<pb_UndoButton>().DoUndo);
        Button redo = Ui("Redo Button", canvas, typeof(Button), typeof(pb_RedoButton)).GetComponent<Button>();
        redo.onClick.AddListener(redo.GetComponent<pb_RedoButton>().DoRedo);
        // The options follow actionPrefabs' order, so the index the dropdown passes to AddAction
        // is a position in that list, for example 0 for the start node.
        controller.AddNodeDropdown.AddOptions(controller.actionPrefabs.Select(p => p.name).ToList());
        controller.AddNodeDropdown.onValueChanged.AddListener(controller.AddAction);
        // The stage toggle's click opens or closes the course graph window.
        Toggle stageOpen = Ui("Btn_StageMgr", canvas, typeof(Toggle), typeof(pb_StageManagerButton), typeof(Button)).GetComponent<Toggle>();
        // isOn is set before any listener is added, so setting it calls nothing.
        stageOpen.isOn = true;
        // Open shows the stage at alpha 1 and lets it catch clicks; closed sets alpha 0 and turns
        // raycast blocking off, so the hidden graph cannot take clicks.
        stageOpen.onValueChanged.AddListener(open => (controller.StageWindow.alpha, controller.StageWindow.blocksRaycasts) = (open ? 1 : 0, open));
        // The button flips isOn, which fires the toggle's listener above.
        stageOpen.GetComponent<Button>().onClick.AddListener(() => stageOpen.isOn = !stageOpen.isOn);
        // The MainCamera tag is what Unity's Camera.main looks for.
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        pb_SceneCamera.Focus(Vector3.zero, 5);
        new GameObject("EventSystem", typeof(EventSystem));
        canvas.AddComponent<GraphicRaycaster>();
        nodes.AddComponent<Image>();
        // The zoom works on the node parent, and the stage's ScrollRect scrolls that same
        // RectTransform as its content.
        ScrollScaler zoom = nodes.AddComponent<ScrollScaler>();
        zoom.window = controller.StageWindow;
        zoom.scrollRect = stage.AddComponent<ScrollRect>();
        zoom.scrollRect.content = (RectTransform)nodes.transform;
        new GameObject("Model Editor", typeof(RuntimeCADLoader), typeof(ModelEditorLogicManager));
        GameObject modelCanvas = Ui("Model Editor Canvas", null, typeof(Canvas));
        // The model editor canvas starts hidden; CanvasManager.SwitchToMain hides it again and
        // shows the main canvas.
        modelCanvas.SetActive(false);
        CanvasManager canvases = new GameObject("CanvasManager").AddComponent<CanvasManager>();
        Set(canvases, "mainCanvas", canvas);
        Set(canvases, "otherCanvases", new[] { modelCanvas });

        StartCanvas start = Ui("Start Canvas", canvas).AddComponent<StartCanvas>();
        // The welcome window lives under the start canvas object; Program prints its text only
        // while this window is active.
        start.canvas = Ui("Welcome Window", start.gameObject, typeof(Image));
        start.text = Ui("Welcome", start.canvas, typeof(Text)).GetComponent<Text>();

        GameObject restart = new GameObject("Restart Target");
        // The restart target starts inactive, and the gaze restarter holds a reference to it.
        restart.SetActive(false);
        new GameObject("Gaze Restarter").AddComponent<GazeRestarter>().restartTarget = restart;

        // Program's Loaded test reads this component's instance and its lastLoadedJson.
        new GameObject("LevelEditorOnLoaded").AddComponent<LevelEditorOnLoaded>();
        // This runs after Controller holds the node prefabs, so every prefab in its list gets its
        // PrefabCalls.
        NodeWidgets(canvas, controller.actionPrefabs);
    }

    /// <summary>
    /// One prefab per step type, the start node first: a window with its title bar, status light,
    /// comment, input and output connectors, and a child widget for each widget field its type has.
    /// </summary>
    public static List<GameObject> NodePrefabs()
    {
        // These two prefabs are made once and shared by every copy of the waiter and trigger
        // nodes.
        GameObject waiterInput = Prefab(Ui("Input", null, typeof(Image)));
        GameObject zone = Prefab(new GameObject("Trigger Zone", typeof(MeshRenderer), typeof(BoxCollider), typeof(TriggerActionHelper)));
        // The pairs are input and output connector counts, for example 2 inputs and 3 outputs for
        // the start node and 1 input and 0 outputs for the finish node.
        return new List<GameObject>
        {
            Node<StartAction>(2, 3, start =>
            {
                // The good and bad outputs show only in quality courses.
                GameObject quality = Field<GameObject>(start, "QualityOutput");
                // Outputs 1 and 2 move under QualityOutput, which Node's field loop made as a
                // child object, so hiding it leaves only output 0 visible.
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
            {
                // Node's field loop has already made the gop widget; the dropped-object handler
                // and its name label are added on that widget's object.
                check.gop.gameObject.AddComponent<ObjectDroppedEvent>().NameText = Ui("Name", check.gop.gameObject, typeof(Text)).GetComponent<Text>();
                // The object to watch is picked in the course; the prefab holds none.
                Set(check, "selectedGO", null);
            }),
            Node<TriggerAction>(1, 1, trigger => trigger.triggerPrefab = zone),
            Node<ShowHideAction>(1, 1),
            Node<WeldAction>(2, 1),
            Node<WaiterAction>(0, 1, waiter => waiter.inputPrefab = waiterInput),
            Node<CollectorAction>(2, 1, collector =>
            {
                // The extra step runs before Node registers the prefab, so the first slot is part
                // of the prefab and comes with every copy.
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

    /// <summary>
    /// What the nodes pick with: the Canvas_selector for level objects and the tool selector's
    /// window; the tool shelf with the tools the tool steps list; and the node prefabs' widget calls.
    /// </summary>
    static void NodeWidgets(GameObject canvas, List<GameObject> prefabs)
    {
        // CheckAction and TriggerAction name this canvas through canvasSelectorName; the canvas
        // starts disabled.
        GameObject selector = Ui("Canvas_selector", null, typeof(Canvas));
        Ui("Select", selector, typeof(Image), typeof(Button));
        Ui("Cancel", selector, typeof(Image), typeof(Button));
        selector.GetComponent<Canvas>().enabled = false;

        pb_ModalWindow window = Ui("Modal Window", canvas).AddComponent<pb_ModalWindow>();
        window.windowTitle = Ui("Title", window.gameObject, typeof(Text)).GetComponent<Text>();
        window.contents = Ui("Contents", window.gameObject);
        // The modal window is hidden as soon as its title and contents exist.
        pb_ModalWindow.Hide();
        GameObject dialog = Ui("Tool Dialog", null);
        dialog.SetActive(false);
        pb_ToolDialog tools = dialog.AddComponent<pb_ToolDialog>();
        // The dialog stays inactive while its parts are filled, and is then taken in as the tool
        // selector's dialog prefab.
        tools.scrollContent = Ui("Scroll Content", dialog);
        tools.saveButton = Ui("Save", dialog, typeof(Button)).GetComponent<Button>();
        tools.cancelButton = Ui("Cancel", dialog, typeof(Button)).GetComponent<Button>();
        tools.fileInputField = Ui("File Name", dialog, typeof(InputField)).GetComponent<InputField>();
        GameObject row = Ui("Tool Row", null, typeof(Button), typeof(pb_GUIStyleApplier), typeof(pb_SaveDialogButton));
        Ui("Label", row, typeof(Text));
        tools.rowButtonPrefab = Prefab(row).GetComponent<pb_SaveDialogButton>();
        (tools.evenRowStyle, tools.oddRowStyle) = (new pb_GUIStyle(), new pb_GUIStyle());
        new GameObject("Tool Selector").AddComponent<pb_ToolSelectorButton>().dialogPrefab = Prefab(dialog).GetComponent<pb_ToolDialog>();
        GameObject shelf = new GameObject("Tool Positioner");
        // The shelf stays inactive until its tools and ToolParent are set, so ToolPositioner wakes
        // with both.
        shelf.SetActive(false);
        ToolPositioner positioner = shelf.AddComponent<ToolPositioner>();
        // These tool names match the options that tool nodes offer in their "drop" dropdown.
        positioner.tools = new[] { "Wrench", "Screwdriver" }.Select(name => new GameObject(name)).ToArray();
        positioner.ToolParent = shelf.transform;
        shelf.SetActive(true);

        // Minimizing hides the node's body: every part but its title bar, status light and connectors.
        foreach (ActionObject node in prefabs.Select(p => p.GetComponent<ActionObject>()))
        {
            // The prefab is active at this point, so in Unity this PrefabCalls wakes at once and
            // builds the prefab's title buttons and widgets; copies later find those children and
            // only add listeners.
            node.gameObject.AddComponent<PrefabCalls>();
            // Transform.IsChildOf is true for the transform itself, so a part that is a connector
            // or holds one stays visible, for example "In 0" or the start node's QualityOutput.
            node.hideOnMinimize = node.transform.Cast<Transform>().Where(part => part.name != "Window Title Bar" && part != node.statusImg.transform
                && !node.inPuts.Concat(node.outPuts).Any(connector => connector.transform.IsChildOf(part))).Select(part => part.gameObject).ToList();
        }
    }

    /// <summary>
    /// The calls of the title bar's buttons, on every node.
    /// </summary>
    internal static void TitleCalls(ActionObject node)
    {
        // Both buttons are looked up under the title bar; Child makes a missing one on first use.
        Transform bar = node.transform.Find("Window Title Bar");
        Press(bar, "Minimize", node.ToggleWindowSize);
        Press(bar, "Remove", node.Remove);
    }

    /// <summary>
    /// Per node type, the calls its prefab's widgets hold to the node's handlers (the widgets are
    /// made on the prefab), with the dropdowns' options and the values its prefab holds.
    /// </summary>
    internal static readonly Dictionary<Type, Action<ActionObject>> WidgetCalls = new[]
    {
        On<GameObjectAction>(n => Press(n, "Select", n.TriggerSelection)),
        On<PositionAction>(n =>
        {
            Pose(n);
            Press(n, "Select", n.TriggerSelection);
            Typed(n, "Tolerance", n.SetTolerance);
            Typed(n, "Up Offset", n.SetUpOffset);
            Typed(n, "Forward Offset", n.SetFwdOffset);
            Tick(n, "Object Positioning", n.OnObjectPositioningChanged);
            Tick(n, "One Handed", n.OnOneHandedChanged);
        }),
        On<HoldPositionAction>(n => { WidgetCalls[typeof(PositionAction)](n); Typed(n, "Hold Time", n.SetHoldTime); }),
        On<MoveAction>(n =>
        {
            Press(n, "Take Pose", n.FillCurrentTransform);
            Typed(n, "Time To Move", n.SetTimeToMove);
            Tick(n, "Hand Move", n.OnHandMoveChanged);
        }),
        On<RotateAction>(n =>
        {
            Pose(n);
            Press(n, "Select", n.TriggerSelection);
            Press(n, "Select Tool", n.SelectTool);
            Choose(n, "Axis", n.OnAxisChanged, "X", "Y", "Z");
            Typed(n, "Rotate Amount", n.SetRotateAmount);
        }),
        On<ToolAction>(n =>
        {
            Pose(n);
            Press(n, "Select", n.TriggerSelection);
            Press(n, "Select Tool", n.SelectTool);
            Choose(n, "drop", n.OnToolChanged, "Wrench", "Screwdriver");
        }),
        On<HoldToolAction>(n => { WidgetCalls[typeof(ToolAction)](n); Typed(n, "Torque", n.SetTorque); Typed(n, "Hold Time", n.SetHoldTime); }),
        On<RealToolAction>(n => { Pose(n); Typed(n, "Serial", n.SetSerial); Typed(n, "Hold Time", n.SetHoldTime); }),
        On<CheckAction>(n =>
        {
            // The name matches the selector canvas that NodeWidgets makes.
            n.canvasSelectorName = "Canvas_selector";
            Press(n, "Select", n.TriggerSelection);
            Typed(n, "inputTime", n.InputEnded);
        }),
        On<TriggerAction>(n =>
        {
            (n.canvasSelectorName, n.once.isOn) = ("Canvas_selector", true);
            // Both once settings are on before the listeners are added below, so setting them
            // calls no handler.
            Set(n, "triggerOnce", true);
            Press(n, "Select", n.SelectTrigger);
            Tick(n, "visuals", n.OnValueChanged);
            Tick(n, "once", n.OnValueChangedOnce);
            Tick(n, "followGameobject", n.OnValueChangedFollow);
        }),
        On<ShowHideAction>(n => { Press(n, "Select", n.TriggerSelection); Tick(n, "Show", n.OnShowChanged); }),
        On<WaiterAction>(n => { Typed(n, "inputCount", _ => n.InputEnded()); Typed(n, "taktTimeInput", n.onTaktTimeChanged); }),
        On<CollectorAction>(n => { Tick(n, "toggle", n.Order); Tick(n, "weldToggle", n.Weld); Press(n.addItems, "Add", n.addItems._AddButton); }),
        On<SoundAction>(n => { Typed(n, "Sound", n.SetSound); Tick(n, "Play To End", n.OnSoundEndChanged); }),
        On<QuizAction>(n => Choose(n, "drop", n.OnQuizChanged)),
        On<CountdownAction>(n => Typed(n, "time", n.OnTimeChanged)),
        On<LedAction>(n => Choose(n, "drop", n.OnSelectionChanged, "-", "1", "2", "3", "4")),
        On<BeltSetterAction>(n =>
        {
            (n.beltSpeed, n.stopTime, n.stopInterval) = (1, 2, 4);
            // Speed text is converted with StoF before it reaches SetSpeed; the stop fields pass
            // their text on unchanged.
            Typed(n, "Speed", value => n.SetSpeed(value.StoF()));
            Typed(n, "Stop Time", n.SetStopTime);
            Typed(n, "Stop Interval", n.SetStopInterval);
        }),
        On<FinishAction>(n => { Typed(n, "inputTime", n.OnFailTimeChanged); Tick(n, "alwaysFailToggle", n.OnAlwaysFailChanged); }),
    }.ToDictionary(calls => calls.Key, calls => calls.Value);

    /// <summary>
    /// The key is the exact type, and PrefabCalls looks up node.GetType(), so a subclass finds no
    /// entry unless it has one of its own; the cast throws if a node of another type is passed.
    /// </summary>
    static KeyValuePair<Type, Action<ActionObject>> On<T>(Action<T> calls) where T : ActionObject
    {
        return new KeyValuePair<Type, Action<ActionObject>>(typeof(T), node => calls((T)node));
    }

    /// <summary>
    /// These are the pose and takt-time widgets that every target-pose node shares.
    /// </summary>
    static void Pose(TargetPoseAction n)
    {
        Press(n, "Take Pose", n.FillCurrentTransform);
        Typed(n, "Takt Time", n.SetTaktTime);
    }

    static void Typed(Component node, string name, UnityEngine.Events.UnityAction<string> call) => Child<InputField>(node, name).onEndEdit.AddListener(call);

    static void Tick(Component node, string name, UnityEngine.Events.UnityAction<bool> call) => Child<Toggle>(node, name).onValueChanged.AddListener(call);

    static void Press(Component node, string name, UnityEngine.Events.UnityAction call) => Child<Button>(node, name).onClick.AddListener(call);

    static void Choose(Component node, string name, UnityEngine.Events.UnityAction<int> call, params string[] options)
    {
        Dropdown dropdown = Child<Dropdown>(node, name);
        // Options are added only to an empty dropdown, for example the LED node's five, so the
        // prefab gets them once and copies, which start with them, do not get a second set.
        if (dropdown.options.Count == 0)
            dropdown.AddOptions(options.ToList());
        dropdown.onValueChanged.AddListener(call);
    }

    /// <summary>
    /// The node's widget of that name; the prefab's is made on first use.
    /// </summary>
    static T Child<T>(Component node, string name) where T : Component
    {
        // Transform.Find with a plain name searches only direct children, so each widget must sit
        // right under the object passed in.
        Transform child = node.transform.Find(name);
        return child ? child.GetComponent<T>() : Ui(name, node.gameObject, typeof(T)).GetComponent<T>();
    }

    static GameObject Node<T>(int inputs, int outputs, Action<T> extra = null) where T : ActionObject
    {
        GameObject node = Ui(typeof(T).Name, null);
        // The node stays inactive while it is built, so none of its components wake before its
        // fields are filled.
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
        // Fields declared on ActionObject itself, private fields without SerializeField, and names
        // ending in "Prefab" get no widget, nor do fields whose type Widget does not handle.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (field.DeclaringType != typeof(ActionObject) && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.Name.EndsWith("Prefab")
                && Widget(field.FieldType, field.Name, node) is object widget)
                field.SetValue(action, widget);
        // The extra step runs while the node is still inactive, after its widget fields are
        // filled.
        extra?.Invoke(action);
        // Prefab activates the node, and only then do its components wake, with their fields set.
        return Prefab(node);
    }

    /// <summary>
    /// A collector slot: its drop area, and the hidden part that opens its object slot.
    /// </summary>
    static GameObject Slot(string name)
    {
        GameObject slot = Ui(name, null);
        Ui("Drop Area", slot, typeof(Image), typeof(DropArea));
        // The button's parent, ExtendGO, is the part that is hidden; the button stays active
        // inside it.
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
            // An array field gets four elements, named after the field with " 0" to " 3" added.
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
        // The object is registered under the "Scene Prefabs/" path while inactive and stays in the
        // scene afterwards.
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
        // A field that does not exist makes GetField return null, and the call then throws; a
        // wrong type makes the cast throw.
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

    public static void Set(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
