/*
 * Tests for the training program's runtime components: course picking and statistics, torque
 * wrenches, grabbable items and two-hand tools, VR dialogs, the VR pointer, trackers, VR toggling,
 * and the start, stage and blur canvases. Each test builds a small scene of GameObjects in code,
 * wires the components' fields and events by hand, then advances time with EngineLoop.Frame or
 * Frames and checks the outcome. Controller input is simulated by setting SteamVR action states.
 * Grab and Press wrap that input in the release-then-press frame pairs the components need to see
 * a fresh press. Global state is shared between tests in the "Engine" collection: the current
 * directory, OpenVR.System, XRSettings and the SavedUser and UserManager singletons. The
 * constructor and Dispose reset the first three of these.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.XR;
using Valve.VR;
using Valve.VR.InteractionSystem;
using ViveHandTracking;
using Xunit;

/// <summary>
/// The course picker and statistics, torque wrenches, grabbable items and hands, VR dialogs, VR
/// pointer, trackers and VR setup, start and stage canvases.
/// </summary>
[Collection("Engine")]
public class RuntimeTests : EngineTest
{
    /// <summary>
    /// Captured when the test object is constructed, before any test changes directory. The course
    /// tests switch the current directory to dir so that a course file name resolves beside the
    /// program, and Dispose puts the directory back from this value.
    /// </summary>
    readonly string cwd = Directory.GetCurrentDirectory();

    public RuntimeTests()
    {
        // Copies the repository's Localization.tsv, located through Repo, into the streaming
        // assets folder before every test. Tests that check localized labels, such as the yes/no
        // dialog and the welcome text, then have the table in place.
        File.Copy(Path.Combine(Repo(), "Data", "StreamingAssets", "Localization.tsv"), Path.Combine(Application.streamingAssetsPath, "Localization.tsv"));
    }

    public override void Dispose()
    {
        // The base cleanup runs first, then the global changes made by tests are undone. Without
        // this, the next test in the collection would inherit the working directory, the fake
        // CVRSystem from the tracker test and the XR state left by the VR toggle test.
        base.Dispose();
        Directory.SetCurrentDirectory(cwd);
        OpenVR.System = null;
        XRSettings.enabled = false;
    }

    [Fact]
    public void TraineePagesTheAssignedCoursesAndOpensOneFromTheCourseList()
    {
        // The scenes are registered and scene 0 is loaded, so a later switch to build index 1
        // shows that a course was really opened.
        Scenes.Register();
        SceneManager.LoadScene(0);
        // Only course.json exists in dir. The assigned a.json, b.json and c.json have no file
        // beside the program.
        File.Copy(ShippedCourse, Path.Combine(dir, "course.json"));
        Directory.SetCurrentDirectory(dir);
        // Four assigned trainings against three label slots make two pages: a, b and c on page 1,
        // and course.json alone on page 2.
        var user = new UserManager.User
        {
            Username = "anna",
            addedTrainings = new[] { "a.json", "b.json", "c.json", "course.json" }
                .Select(n => new UserManager.AddedTrainings { TrainingName = n, Status = "Új" }).ToList()
        };
        SavedUser.instance.currentUser = user;

        GameObject room = new GameObject("Waiting Room");
        Text[] labels = Enumerable.Range(0, 3).Select(i => Add<Text>("Course " + i, room)).ToArray();
        Button next = Add<Button>("Next", room), previous = Add<Button>("Previous", room);
        WaitingRoomManager picker = room.AddComponent<WaitingRoomManager>();
        picker.buttonTexts = labels;
        picker.pageNumber = Add<Text>("Page", room);
        // The two switcher objects are the ones the picker may show or hide; the test expects Next
        // to be active on the first page.
        picker.pageswitchers = new[] { next.gameObject, previous.gameObject };
        next.onClick.AddListener(picker.OnNextPage);
        previous.onClick.AddListener(picker.OnPreviousPage);

        GameObject list = new GameObject("Course List");
        UserManager users = list.AddComponent<UserManager>();
        users.curseListParent = list.transform;
        users.curseButtonPrefab = CourseButton(list, "");
        // The prefab stays inactive as a template; the buttons PopulateCurseList makes from it are
        // the ones clicked later.
        users.curseButtonPrefab.SetActive(false);

        // The first frame fills page 1 from SavedUser.instance.currentUser, which was set above.
        EngineLoop.Frame();
        Assert.Equal(new[] { "a.json", "b.json", "c.json" }, labels.Select(t => t.text));
        Assert.True(next.gameObject.activeSelf);
        // The first press moves to page 2. The second press, already on the last page, leaves it
        // there, so the labels show course.json followed by two empty slots and the counter reads
        // 2/2.
        next.onClick.Invoke();
        next.onClick.Invoke();
        Assert.Equal(new[] { "course.json", "", "" }, labels.Select(t => t.text));
        Assert.Equal("2/2", picker.pageNumber.text);
        // An empty button, or a course with no file of its name beside the program, opens nothing.
        picker.SelectCourse(1);
        // Slot 1 on page 2 has an empty label.
        picker.StartSelected();
        previous.onClick.Invoke();
        Assert.Equal("1/2", picker.pageNumber.text);
        // Slot 0 on page 1 is a.json, which has no file in dir, so after a frame the active scene
        // is still 0.
        picker.SelectCourse(0);
        picker.StartSelected();
        EngineLoop.Frame();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        // Builds one clickable button per added training under the list from the hidden prefab;
        // the one labelled course.json is clicked next.
        users.PopulateCurseList(user);
        EngineLoop.Frame();
        list.GetComponentsInChildren<Button>().Single(b => b.GetComponentInChildren<Text>().text == "course.json").onClick.Invoke();
        // Advances frames until the loaded course reports Program.Loaded.
        Frames(Program.Loaded);

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("course.json", SavedUser.instance.levelName);
        // Index 3 is course.json. Opening it should move its status from "Új" to "Folyamatban",
        // stamp today's date, and write the change to Users.json under Application.dataPath.
        UserManager.AddedTrainings started = SavedUser.instance.currentUser.Value.addedTrainings[3];
        Assert.Equal(("Folyamatban", DateTime.Today), (started.Status, started.ModificationDate));
        Assert.Contains("Folyamatban", File.ReadAllText(Path.Combine(Application.dataPath, "Users.json")));
    }

    [Fact]
    public void ATrainerGetsTheRunsOfTheCourseAndCanClearThem()
    {
        // Local factory for one quiz answer; the name defaults to Q1.
        UserManager.Quiz Quiz(bool ok, float time, string name = "Q1") => new UserManager.Quiz { Name = name, Success = ok, Time = time };
        // Worked numbers for course.json: three runs take 0 s (success), 60.5 s (success) and 90 s
        // (failure). The zero-time run is left out of the times, so best is 60.5, average (60.5 +
        // 90) / 2 = 75.25 and last is 90. It still counts toward the success rate of 2/3. The
        // other.json run must not appear at all.
        var trainer = new UserManager.User
        {
            Username = "tom",
            Access = UserManager.UserType.Admin,
            trainings = new List<UserManager.Training>
            {
                new UserManager.Training { Name = "course.json", Success = true, Time = 0, Quizzes = { Quiz(true, 4, "Q2"), Quiz(false, 2, "Q2") } },
                new UserManager.Training { Name = "other.json", Success = true, Time = 10 },
                new UserManager.Training { Name = "course.json", Success = true, Time = 60.5f, Quizzes = { Quiz(true, 5), Quiz(false, 6) } },
                new UserManager.Training { Name = "course.json", Success = false, Time = 90, Quizzes = { Quiz(false, 3) } },
            }
        };
        // Stores the trainer in the user manager, so that ClearUserStats and GetUserByName work on
        // the same record that SavedUser holds.
        UserManager.instance.UpdateUser(trainer);
        SavedUser.instance.currentUser = trainer;
        GameObject window = new GameObject("Stats Window");
        UserStatManager stats = window.AddComponent<UserStatManager>();
        stats.statusWindow = window;
        stats.empty = new GameObject("Empty");
        stats.contentParent = new GameObject("Content").transform;
        // Row templates whose child names are the fields that Value reads back.
        stats.TrainingPrefab = Row("Training", "Name", "BestTime", "AverageTime", "LastTime", "SuccessRate", "Quizzes");
        stats.QuizPrefab = Row("Quiz", "Name", "BestTime", "SuccessRate");
        window.SetActive(false);
        // The course button for an admin user. Clicking it should open the statistics window for
        // that course instead of loading the scene.
        Button open = CourseButton(new GameObject("Course List"), "course.json").GetComponent<Button>();
        EngineLoop.Frame();

        // Two clicks still leave a single row under contentParent, so the second click does not
        // duplicate the statistics. The active scene stays 0.
        open.onClick.Invoke();
        open.onClick.Invoke();
        EngineLoop.Frame();

        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(window.activeSelf);
        Transform row = stats.contentParent.Cast<Transform>().Single();
        // Times are formatted as minutes:seconds.milliseconds, so 75.25 s becomes 01:15.250, and
        // the success rate uses the "P" percent format of the current culture.
        Assert.Equal(new[] { "course.json", "01:00.500", "01:15.250", "01:30.000", (2 / 3f).ToString("P") },
            new[] { "Name", "BestTime", "AverageTime", "LastTime", "SuccessRate" }.Select(f => Value(row, f)));
        // A quiz answered twice in one run counts both answers, in one row.
        IEnumerable<Transform> quizzes = row.Find("Quizzes").Cast<Transform>().Where(q => q.name.StartsWith("Quiz"));
        // Quiz rows follow their first appearance: Q2 comes from the first run, then Q1. Q2's
        // answers take 4 s (right) and 2 s (wrong), giving best 2 s and rate 1/2. Q1's take 5, 6
        // and 3 s with one right answer, giving best 3 s and rate 1/3. The best time is the lowest
        // time whether or not the answer was right.
        Assert.Equal(new[] { "Q2", "00:02.000", 0.5f.ToString("P"), "Q1", "00:03.000", (1 / 3f).ToString("P") },
            quizzes.SelectMany(quiz => new[] { "Name", "BestTime", "SuccessRate" }.Select(f => Value(quiz, f))));

        // Clearing should both close the window and drop the stored trainings of the user.
        stats.ClearUserStats();
        Assert.False(window.activeSelf);
        Assert.Null(UserManager.instance.GetUserByName("tom").trainings);
    }

    [Fact]
    public void TheWrenchTurnsTheBoltInWithTheHandAndGoesBackIntoIt()
    {
        new GameObject("ControllerToIris").AddComponent<ControllerToIris>();
        HackedHand hand = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0, 1, 0.5f));
        // The wrench sits under a Bolt parent at (0, 1, 0), and its helper objects start at the
        // wrench's own origin.
        TorqueWrenchDigital wrench = Wrench<TorqueWrenchDigital>(out GameObject helper);
        int screwed = 0;
        wrench.screwedIn.AddListener(() => screwed++);
        EngineLoop.Frame();
        // The hand grabs the wrench at z 0.5 and is then moved onto the bolt centre before the
        // turning starts.
        Grab(hand, wrench.gameObject);
        hand.transform.position = new Vector3(0, 1, 0);
        EngineLoop.Frame();

        // Starting the turn takes the wrench out of the hand; the hand drives it only through its
        // position.
        wrench.StartMoving(hand.gameObject);
        Assert.Null(hand.currentAttachedObject);
        // Turns the hand in 10-degree steps in the negative direction, for at most 80 steps (790
        // degrees), and stops as soon as screwedIn fires.
        for (int step = 0; step < 80 && screwed == 0; step++)
            TurnHandTo(hand, -10 * step);

        // Once screwed in, the wrench stops being in use and returns to the hand's attach point,
        // and the helper is back under the wrench.
        Assert.Equal(1, screwed);
        Assert.False(wrench.isInUse);
        Assert.Same(wrench.gameObject, hand.currentAttachedObject);
        Assert.Same(hand.objectAttachmentPoint, wrench.transform.parent);
        Assert.Same(wrench.transform, helper.transform.parent);
    }

    [Fact]
    public void TurningBackDoesNotCountButPlaysTheRatchet()
    {
        new GameObject("ControllerToIris").AddComponent<ControllerToIris>();
        HackedHand hand = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0, 1, 0));
        // The hand faces 180 degrees about the vertical axis while standing on the bolt centre.
        hand.transform.rotation = Quaternion.Euler(0, 180, 0);
        TorqueWrenchSmol wrench = Wrench<TorqueWrenchSmol>(out _);
        // 115 degrees of turn in the counting direction are needed before screwedIn fires.
        wrench.neededScrewInAngle = 115;
        // A one-second clip (44100 samples at 44100 Hz) so that isPlaying has something to report
        // when the ratchet sounds.
        wrench.GetComponent<AudioSource>().clip = AudioClip.Create("ratchet", 44100, 1, 44100, false);
        int screwed = 0;
        wrench.screwedIn.AddListener(() => screwed++);
        EngineLoop.Frame();
        Grab(hand, wrench.gameObject);
        wrench.StartMoving(hand.gameObject);
        EngineLoop.Frame();

        // A sweep from 170 down to 90 turns in the counting direction without any sound.
        for (int angle = 170; angle >= 90; angle -= 10)
            TurnHandTo(hand, angle);
        Assert.False(wrench.GetComponent<AudioSource>().isPlaying);
        // Climbing back from 100 to 150 is the reverse direction: it plays the ratchet but adds
        // nothing to the count.
        for (int angle = 100; angle <= 150; angle += 10)
            TurnHandTo(hand, angle);
        Assert.True(wrench.GetComponent<AudioSource>().isPlaying);
        // Turning down again to 140 and 130 is still short of 115, and the step to 120 is the
        // first to pass it, so the event fires exactly once.
        for (int angle = 140; angle >= 130; angle -= 10)
            TurnHandTo(hand, angle);
        Assert.Equal(0, screwed);
        TurnHandTo(hand, 120);
        Assert.Equal(1, screwed);
    }

    [Fact]
    public void AnItemIsGazedAtPickedUpWithTheHandsGripAndPlacedOnItsHook()
    {
        // The two model-mask objects carry the names the hand code looks for; only the right one
        // has a model renderer and the colourer.
        GameObject mask = new GameObject("RightHandModelMask", typeof(HackedHand), typeof(ModelRenderer));
        new GameObject("LeftHandModelMask", typeof(HackedHand));
        HandColorer colorer = mask.AddComponent<HandColorer>();
        colorer.smr = Add<SkinnedMeshRenderer>("Mesh", mask);
        colorer.standard = new Material(Shader.Find("Standard"));
        // The crosshair at (0, 1, -2) looks along the line to the hammer at (0, 1, 0), so after
        // the first frame the gaze target should be the hammer.
        GazePickupHelper gaze = new GameObject("Gaze").AddComponent<GazePickupHelper>();
        gaze.Crosshair = new GameObject("Crosshair").transform;
        gaze.Crosshair.position = new Vector3(0, 1, -2);

        HackedHand hand = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0.5f, 1, 0));
        GameObject model = new GameObject("Model", typeof(Animator));
        model.transform.SetParent(hand.transform, false);
        // HandCopy copies finger bones from the "from" objects to the "to" objects; the thumb
        // arrays give it one bone pair of each kind.
        HandCopy copy = model.AddComponent<HandCopy>();
        copy.from = new[] { new GameObject("Bone") };
        copy.to = new[] { new GameObject("Copied Bone") };
        copy.thumb1 = new[] { new GameObject("Thumb") };
        copy.thumb2 = new[] { new GameObject("Copied Thumb") };
        HandAnimHelper anim = model.AddComponent<HandAnimHelper>();
        anim.handRenderer = Add<SkinnedMeshRenderer>("Skin", model);
        // The simple copy has empty bone arrays and starts inactive; holding an item should switch
        // to it.
        anim.handSimpleCopy = new GameObject("Simple Copy", typeof(HandCopySimple));
        anim.handSimpleCopy.GetComponent<HandCopySimple>().from = anim.handSimpleCopy.GetComponent<HandCopySimple>().to = new Transform[0];
        anim.handSimpleCopy.SetActive(false);

        // The hammer is a child of a shelf whose EnableMovingChildren can turn its movable
        // children off and on.
        GameObject shelf = new GameObject("Shelf", typeof(EnableMovingChildren));
        ThrowableCanDisable hammer = Item("hammer", new Vector3(0, 1, 0));
        hammer.transform.SetParent(shelf.transform, true);
        hammer.gameObject.AddComponent<VelocityEstimator>();
        hammer.onPickUp = new UnityEvent();
        // Picking up the hammer calls GrabItem on the hand animation helper, which switches the
        // model to the simple copy and fires "fist".
        hammer.onPickUp.AddListener(anim.GrabItem);
        int delayedPickups = 0;
        hammer.DelayedOnPickUp = new UnityEvent();
        hammer.DelayedOnPickUp.AddListener(() => delayedPickups++);
        // The hook stands at (1, 2, 0), turned 90 degrees, and takes the placed item as its child.
        LerpToMe hook = new GameObject("Hook").AddComponent<LerpToMe>();
        hook.transform.position = new Vector3(1, 2, 0);
        hook.transform.rotation = Quaternion.Euler(0, 90, 0);
        hook.reparent = true;
        hook.newParent = hook.transform;
        int placed = 0;
        hook.onFinished = new UnityEvent();
        hook.onFinished.AddListener(() => placed++);
        EngineLoop.Frame();
        Assert.Same(hammer.gameObject, gaze.target);
        // A finger bone jittering about its rest pose is copied at rest.
        foreach (float z in new[] { -2f, 2f, -2f, 2f })
        {
            // A finger bone swinging between -2 and +2 degrees about its rest pose; after four
            // frames the copied bone must be within 1 degree of rest.
            copy.from[0].transform.localEulerAngles = new Vector3(0, 0, z);
            EngineLoop.Frame();
        }
        Assert.True(Quaternion.Angle(Quaternion.identity, copy.to[0].transform.localRotation) < 1);

        // The colour set before the grab must still be on the mask's material after it.
        colorer.ChangeColor(Color.green);
        // While the shelf's children are disabled the grab does nothing; only after enabling them
        // does the second grab attach the hammer.
        shelf.GetComponent<EnableMovingChildren>().DisableChildren();
        Grab(hand, hammer.gameObject);
        Assert.Null(hand.currentAttachedObject);
        shelf.GetComponent<EnableMovingChildren>().EnableChildren();
        Grab(hand, hammer.gameObject);

        Assert.Equal(Color.green, colorer.smr.material.color);
        Assert.Same(hand.objectAttachmentPoint, hammer.transform.parent);
        Assert.False(copy.enabled || anim.handRenderer.enabled);
        Assert.True(anim.handSimpleCopy.activeSelf);
        Assert.Equal("fist", model.GetComponent<Animator>().triggers.Last());
        // The delayed pickup event fires once within 61 frames of the grab.
        EngineLoop.Frames(61);
        Assert.Equal(1, delayedPickups);

        // Placing on the hook moves the hammer out of the hand. After 40 frames it sits exactly on
        // the hook's position and rotation, is parented to it, has its collider off, and has lost
        // its ThrowableCanDisable and Interactable components.
        hook.DoTheLerp(hammer.gameObject);
        EngineLoop.Frames(40);
        Assert.Null(hand.currentAttachedObject);
        Assert.Equal(1, placed);
        Assert.True(hammer.transform.position == hook.transform.position && hammer.transform.rotation == hook.transform.rotation);
        Assert.Same(hook.transform, hammer.transform.parent);
        Assert.False(hammer.GetComponent<Collider>().enabled);
        Assert.Null(hammer.GetComponent<ThrowableCanDisable>());
        Assert.Null(hammer.GetComponent<Interactable>());

        // Setting all idle brings the full hand model back within 100 frames and deactivates the
        // simple copy.
        anim.SetAllIdle();
        EngineLoop.Frames(100);
        Assert.True(copy.enabled && anim.handRenderer.enabled);
        Assert.False(anim.handSimpleCopy.activeSelf);
    }

    [Fact]
    public void ItemsLetGoOnTheFloorGoBackToTheirStartButAHeldOneStays()
    {
        // The 0.1 vertical late reposition offset matters to the reset height checked below.
        new GameObject("ControllerToIris").AddComponent<ControllerToIris>().lateRepositionOffset = new Vector3(0, 0.1f, 0);
        SavedUser.instance.isEditor = false;
        // A unit box scaled to 10 by 0.2 by 10 at the origin makes a trigger from y -0.1 to 0.1
        // that stands for the floor.
        GameObject floor = new GameObject("Floor", typeof(BoxCollider), typeof(GroundItemResetter));
        floor.GetComponent<BoxCollider>().isTrigger = true;
        floor.transform.localScale = new Vector3(10, 0.2f, 10);
        // The cup starts at (0, 1, 0), and the bolt at (1, 1, 0) starts inside the hand.
        ThrowableCanDisable cup = Item("cup", new Vector3(0, 1, 0));
        ThrowableCanDisable bolt = Item("bolt", new Vector3(1, 1, 0));
        HackedHand hand = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(1, 1, 0));
        EngineLoop.Frame();
        Grab(hand, bolt.gameObject);

        // Both the loose cup and the held bolt are moved to the floor height.
        cup.transform.position = new Vector3(0, 0.1f, 0);
        hand.transform.position = new Vector3(1, 0.1f, 0);
        EngineLoop.Frames(40);

        // The reset cup ends at y 0.9, which is 0.1 below its start height of 1, the same size as
        // lateRepositionOffset, and is left kinematic. The held bolt stays in the hand at the
        // floor height.
        Assert.True(cup.transform.position == new Vector3(0, 0.9f, 0));
        Assert.True(cup.GetComponent<Rigidbody>().isKinematic);
        Assert.Same(hand.objectAttachmentPoint, bolt.transform.parent);
        Assert.True(bolt.transform.position == new Vector3(1, 0.1f, 0));

        // The floor turned off and on again still resets what falls on it.
        floor.GetComponent<GroundItemResetter>().enabled = false;
        // One frame with the resetter disabled, so that its disable and enable both run before the
        // cup falls again.
        EngineLoop.Frame();
        floor.GetComponent<GroundItemResetter>().enabled = true;
        cup.transform.position = new Vector3(0, 0.1f, 0);
        EngineLoop.Frames(40);
        Assert.True(cup.transform.position == new Vector3(0, 0.9f, 0));
    }

    [Fact]
    public void ATwoHandToolIsOnlyTakenWhenBothHandsSitAtTheirGrips()
    {
        // The right hand sits 0.1 behind its grip, but the left is 0.4 off its own grip, so the
        // first grab is refused.
        ThrowableCanDisable tool = TwoHandTool(out HackedHand right, out HackedHand left);

        Grab(right, tool.gameObject);
        Assert.Null(right.currentAttachedObject);
        // Moved to (-0.1, 1, -0.1), the left hand is now 0.1 behind its grip at (-0.1, 1, 0), like
        // the right, so the grab succeeds.
        left.transform.position = new Vector3(-0.1f, 1, -0.1f);
        Grab(right, tool.gameObject);
        Assert.Same(tool.gameObject, right.currentAttachedObject);
    }

    [Fact]
    public void AHandTouchingTheMonitorAsksYesNoAndYesShowsATimedPopup()
    {
        VRMonitorPopupManager monitor = new GameObject("Monitor").AddComponent<VRMonitorPopupManager>();
        // The text lives under a separate panel; showing monitor text is checked through that
        // panel's active state.
        monitor.text = Add<Text>("Text", new GameObject("Text Panel"));
        monitor.image = Add<Image>("Image", monitor.gameObject);
        monitor.vp = Add<VideoPlayer>("Video", monitor.gameObject);
        monitor.onMonitorClicked = new UnityEvent();
        // The touch zone is a trigger at the origin.
        GameObject zone = new GameObject("Touch Zone", typeof(BoxCollider), typeof(VRMonitorTriggerHelper));
        zone.GetComponent<BoxCollider>().isTrigger = true;

        YesNoPopupManager yesNo = new GameObject("Yes No").AddComponent<YesNoPopupManager>();
        Button yes = Add<Button>("Yes", yesNo.gameObject), no = Add<Button>("No", yesNo.gameObject);
        Add<Text>("Label", yes.gameObject);
        Add<Text>("Label", no.gameObject);
        Text title = Add<Text>("Title", yesNo.gameObject), message = Add<Text>("Message", yesNo.gameObject);
        GameObject dialog = new GameObject("Yes No Window");
        // These dialog fields are private and serialized, so they are set by name through Set.
        Set(yesNo, ("titleUi", title), ("textUi", message), ("yesButton", yes), ("noButton", no), ("popupWindow", dialog));
        dialog.SetActive(false);
        VRPopupManager popup = new GameObject("VR Popup").AddComponent<VRPopupManager>();
        GameObject popupWindow = new GameObject("VR Popup Window");
        Set(popup, ("popupWindow", popupWindow), ("popupText", Add<Text>("Text", popupWindow)));
        popupWindow.SetActive(false);
        // Touching the monitor opens the yes/no dialog with localization keys. Yes then shows a
        // popup that hides itself after 2 seconds.
        monitor.onMonitorClicked.AddListener(() =>
        {
            yesNo.ShowPopup("NO_NETWORK", "NO_NETWORK_MESSAGE");
            yesNo.InvokeOnYes(() =>
            {
                popup.SetText("OK");
                popup.ShowPopup();
                popup.HideAfter(2);
            });
        });

        // Showing text should activate the text panel and hide both the video and the image.
        monitor.ChangeMonitorText("Start?");
        // The ball is created at the origin, inside the zone, yet no dialog opens on the first
        // frame: only the hand's finger counts as a touch.
        GameObject ball = new GameObject("Ball", typeof(BoxCollider), typeof(Rigidbody));
        // The hand starts 3 away from the zone; its finger child has a collider and a rigidbody,
        // so it can produce trigger contacts.
        HackedHand hand = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0, 0, 3));
        GameObject finger = new GameObject("Finger", typeof(BoxCollider), typeof(Rigidbody));
        finger.transform.SetParent(hand.transform, false);
        EngineLoop.Frame();
        Assert.True(monitor.text.transform.parent.gameObject.activeSelf);
        Assert.False(monitor.vp.gameObject.activeSelf || monitor.image.gameObject.activeSelf);
        Assert.False(dialog.activeSelf);
        ball.transform.position = new Vector3(5, 0, 0);

        hand.transform.position = Vector3.zero;
        EngineLoop.Frame();
        Assert.True(dialog.activeSelf);
        // The title and the button labels come out as the localized texts for the keys and
        // buttons.
        Assert.Equal(("Nincs hálózat", "Igen", "Nem"), (title.text, yes.GetComponentInChildren<Text>().text, no.GetComponentInChildren<Text>().text));

        // Yes closes the dialog and runs the callback, which opens the popup with "OK".
        yes.onClick.Invoke();
        Assert.False(dialog.activeSelf);
        Assert.True(popupWindow.activeSelf);
        Assert.Equal("OK", popupWindow.GetComponentInChildren<Text>().text);
        // The popup is still showing after 110 frames and is hidden 20 frames later.
        EngineLoop.Frames(110);
        Assert.True(popupWindow.activeSelf);
        EngineLoop.Frames(20);
        Assert.False(popupWindow.activeSelf);
    }

    [Fact]
    public void YesDropsTheNoCallbackOfTheSamePopup()
    {
        YesNoPopupManager yesNo = new GameObject("Yes No").AddComponent<YesNoPopupManager>();
        Button yes = Add<Button>("Yes", yesNo.gameObject), no = Add<Button>("No", yesNo.gameObject);
        GameObject dialog = new GameObject("Yes No Window");
        Set(yesNo, ("yesButton", yes), ("noButton", no), ("popupWindow", dialog));
        var said = new List<string>();
        // Both callbacks are registered for the same dialog before any click.
        yesNo.InvokeOnYes(() => said.Add("yes"));
        yesNo.InvokeOnNo(() => said.Add("no"));

        // The first Yes runs its callback and closes the dialog. The second Yes and the later No
        // run nothing, so only one "yes" is recorded.
        yes.onClick.Invoke();
        yes.onClick.Invoke();
        no.onClick.Invoke();

        Assert.Equal(new[] { "yes" }, said);
        Assert.False(dialog.activeSelf);
    }

    [Fact]
    public void APinchOnAPointedPanelClicksItAndTheMenuButtonOpensTheHandMenu()
    {
        GameObject player = new GameObject("Player", typeof(Player));
        // The left hand at (-1, 0, 0), turned 180 degrees, points along -z at nothing. The right
        // hand at the origin points along +z at the panel at (0, 0, 2).
        VivePointer left = Pointer("LeftHand", SteamVR_Input_Sources.LeftHand, new Vector3(-1, 0, 0));
        VivePointer right = Pointer("RightHand", SteamVR_Input_Sources.RightHand, Vector3.zero);
        player.GetComponent<Player>().hands = new Hand[] { left.GetComponent<Hand>(), right.GetComponent<Hand>() };
        left.transform.rotation = Quaternion.Euler(0, 180, 0);
        GameObject panel = new GameObject("Panel", typeof(BoxCollider), typeof(VivePointerTarget));
        panel.transform.position = new Vector3(0, 0, 2);
        new GameObject("Face").transform.SetParent(panel.transform, false);
        int clicks = 0;
        panel.GetComponent<VivePointerTarget>().onPointerClick = new UnityEvent();
        panel.GetComponent<VivePointerTarget>().onPointerClick.AddListener(() => clicks++);

        // The controller gets both pointers, their line objects and the menu objects; the hand
        // menu starts hidden.
        ViveController controller = new GameObject("Controller").AddComponent<ViveController>();
        controller.Player = player;
        controller.vivePointer = right;
        controller.vivePointerLeft = left;
        controller.LineRight = right.line.gameObject;
        controller.LineLeft = left.line.gameObject;
        controller.HandMenu = new GameObject("Hand Menu");
        controller.HandMenu.SetActive(false);
        controller.ModelBrowser = new GameObject("Model Browser");
        controller.Content = new GameObject("Content");
        controller.CanvasSelector = new GameObject("Canvas Selector");
        new GameObject("Selector").transform.SetParent(controller.CanvasSelector.transform);
        // After two frames only the pointer that hits something shows its line and reticle.
        EngineLoop.Frames(2);

        Assert.True(right.line.enabled && right.line.gameObject.activeSelf);
        Assert.True(right.reticleVive.GetComponent<SpriteRenderer>().enabled);
        Assert.False(left.line.gameObject.activeSelf);
        // A right pinch while the panel is pointed at clicks it exactly once.
        Press(SteamVR_Actions._default.GrabPinch, SteamVR_Input_Sources.RightHand);
        Assert.Equal(1, clicks);
        Press(SteamVR_Actions._default.Menu, SteamVR_Input_Sources.RightHand);
        Assert.True(controller.HandMenu.activeSelf);
        // Unity's bool conversion is false for a destroyed object, so this checks that the
        // controller still exists after the menu opens.
        Assert.True(controller);

        // A pinch of the hand that points at nothing, then one let go on a wall with the menu
        // button, leave the controller working.
        Press(SteamVR_Actions._default.GrabPinch, SteamVR_Input_Sources.LeftHand);
        // The wall at (-1, 0, -2) lies on the left hand's line along -z, so the second left pinch
        // ends on a wall rather than on nothing.
        new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(-1, 0, -2);
        // The pinch and the menu button go down in the same frame and are released together in the
        // next.
        SteamVR_Actions._default.GrabPinch.SetState(SteamVR_Input_Sources.LeftHand, true);
        SteamVR_Actions._default.Menu.SetState(SteamVR_Input_Sources.RightHand, true);
        EngineLoop.Frame();
        SteamVR_Actions._default.GrabPinch.SetState(SteamVR_Input_Sources.LeftHand, false);
        SteamVR_Actions._default.Menu.SetState(SteamVR_Input_Sources.RightHand, false);
        EngineLoop.Frame();
        // The second menu press closes the hand menu again, and the pinches did not add a click
        // because neither hit the panel.
        Assert.False(controller.HandMenu.activeSelf);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void TenPointerSamplesOnTheMirroredDesktopPlaceTheMouseInsideTheScreenMargins()
    {
        // The pointer at (0.5, 0.25, 0) looks straight along +z at the desktop.
        VivePointer pointer = Pointer("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0.5f, 0.25f, 0));
        // The desktop is 2 wide and 1 high, centred at (0, 0, 2), so it spans x -1 to 1 and y -0.5
        // to 0.5.
        GameObject desktop = new GameObject("Desktop", typeof(RectTransform), typeof(BoxCollider), typeof(VivePointerTarget));
        desktop.transform.position = new Vector3(0, 0, 2);
        desktop.GetComponent<BoxCollider>().size = new Vector3(2, 1, 0.01f);
        desktop.GetComponent<RectTransform>().sizeDelta = new Vector2(2, 1);
        ScreneCapture capture = desktop.AddComponent<ScreneCapture>();
        (capture.LeftCorr, capture.RightCorr, capture.TopCorr, capture.BottomCorr) = (100, 100, 40, 40);
        GameObject corner = new GameObject("Image");
        corner.transform.SetParent(desktop.transform, false);
        // The Image child marks the desktop's bottom-left corner at (-1, -0.5).
        corner.transform.localPosition = new Vector3(-1, -0.5f, 0);
        pointer.RawImage = desktop;
        // The mapped screen position is held in private fields, read here by reflection.
        FieldInfo x = typeof(VivePointer).GetField("xPosScreen", BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo y = typeof(VivePointer).GetField("yPosScreen", BindingFlags.Instance | BindingFlags.NonPublic);

        // Nine frames leave x at 0; the tenth sample is the first to set a position.
        EngineLoop.Frames(9);
        Assert.Equal(0, (int)x.GetValue(pointer));
        EngineLoop.Frame();

        // The hit at x 0.5 is (0.5 + 1) / 2 = 0.75 across, so x is 100 + 0.75 * 1720 = 1390. The
        // hit at y 0.25 is also 0.75 up, and y counts from the top, so y is 1000 - 750 + 40 = 290.
        Assert.Equal(100 + (int)(0.75f * 1720), (int)x.GetValue(pointer));
        Assert.Equal(1000 - (int)(0.75f * 1000) + 40, (int)y.GetValue(pointer));
    }

    [Fact]
    public void ATrackerFoundLaterIsHeldInThePickerAndTheHandTouchesASwitchZone()
    {
        HackedHand hand = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0, 0, -3));
        // A kinematic rigidbody lets the hand and its tracker child raise trigger contacts without
        // falling.
        hand.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        GameObject tracker = new GameObject("Tracker", typeof(BoxCollider), typeof(TrackerFinder));
        tracker.transform.SetParent(hand.transform, false);
        // The tracker starts with no device index, so it has not yet been found.
        tracker.GetComponent<SteamVR_TrackedObject>().index = SteamVR_TrackedObject.EIndex.None;

        // The picker is a trigger at the origin that reacts to the tracker object named as its
        // selector.
        TrackerHandPicker picker = new GameObject("Hand Picker", typeof(BoxCollider)).AddComponent<TrackerHandPicker>();
        picker.GetComponent<BoxCollider>().isTrigger = true;
        picker.selector = tracker;
        picker.hudCanvas = new GameObject("HUD");
        picker.HandLoader = Add<Image>("Loader", picker.gameObject);
        // The loader image starts fully transparent.
        picker.HandLoader.color = new Color(1, 1, 1, 0);
        int selected = 0;
        picker.onSelected = new UnityEvent();
        picker.onSelected.AddListener(() => selected++);

        HandSwitcher switcher = new GameObject("Hand Switcher").AddComponent<HandSwitcher>();
        switcher.handSets = new[] { new GameObject("Gloves"), new GameObject("Bare Hands") };
        // Two switch zones, at x 5 and x 10, one for each hand set in order.
        switcher.zones = new[] { 5f, 10f }.Select(x =>
        {
            GameObject zone = new GameObject("Zone", typeof(BoxCollider), typeof(TriggerRemoteEvent));
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.transform.position = new Vector3(x, 0, 0);
            return zone.GetComponent<TriggerRemoteEvent>();
        }).ToArray();
        // With the tracker 3 away, two frames leave the HUD hidden.
        EngineLoop.Frames(2);
        Assert.False(picker.hudCanvas.activeSelf);

        // A fake OpenVR system that reports a Vive tracker render model at device slot 3. After
        // one frame the finder has taken index 3.
        var system = new CVRSystem();
        system.renderModelName[3] = "{htc}vr_tracker_vive_3_0";
        OpenVR.System = system;
        EngineLoop.Frame();
        Assert.Equal((SteamVR_TrackedObject.EIndex)3, tracker.GetComponent<SteamVR_TrackedObject>().index);

        // With the hand held in the picker, nothing is selected after 95 frames, and selection has
        // happened by 105. The range 1 to 10 allows for it repeating in the later frames.
        hand.transform.position = Vector3.zero;
        EngineLoop.Frames(95);
        Assert.Equal(0, selected);
        EngineLoop.Frames(10);
        Assert.InRange(selected, 1, 10);
        Assert.True(picker.hudCanvas.activeSelf);

        // Moving onto the zone at x 10 shows the second hand set and hides the first.
        hand.transform.position = new Vector3(10, 0, 0);
        EngineLoop.Frame();
        Assert.Equal((false, true), (switcher.handSets[0].activeSelf, switcher.handSets[1].activeSelf));
    }

    [Fact]
    public void AutoToggleSwitchesVROffBelow24FpsAndTheToggleHidesThePlayer()
    {
        GameObject player = new GameObject("Player");
        ToggleVR toggle = new GameObject("Toggle VR").AddComponent<ToggleVR>();
        toggle.AutoToggle = true;
        XRSettings.enabled = true;

        // A hundred frames at 1/20 s (20 fps, below 24) switch VR off; a hundred at 1/60 s switch
        // it back on.
        EngineLoop.Frames(100, 1 / 20f);
        Assert.False(XRSettings.enabled);
        EngineLoop.Frames(100, 1 / 60f);
        Assert.True(XRSettings.enabled);

        // Toggling by hand turns VR off and hides the object named "Player".
        toggle.Toggle();
        Assert.False(XRSettings.enabled || player.activeSelf);
    }

    [Fact]
    public void TheTraineeIsWelcomedAndStartHidesTheCanvasThenShowsTheStageAfterADelay()
    {
        // The welcome text uses the saved level name and the selected language.
        SavedUser.instance.levelName = "Engine";
        LanguageSelector.Instance.selectedLang = LanguageSelector.Language.English;
        GameObject start = new GameObject("Start Canvas");
        StartCanvas canvas = start.AddComponent<StartCanvas>();
        canvas.canvas = start;
        canvas.text = Add<Text>("Welcome", start);
        canvas.OnStart = new UnityEvent();
        Button startButton = Add<Button>("Start", start);
        startButton.onClick.AddListener(canvas.start);
        GameObject stage = new GameObject("Stage Canvas", typeof(StageCanvas));
        EnableDisable hide = new GameObject("Canvas Switch").AddComponent<EnableDisable>();
        hide.go = start;
        hide.onChanged = new UnityEvent();
        DelayAction delay = new GameObject("Delay").AddComponent<DelayAction>();
        delay.action = new UnityEvent();
        delay.action.AddListener(() => stage.SetActive(true));
        // Start hides the canvas through EnableDisable, whose change event triggers the delayed
        // action that shows the stage.
        canvas.OnStart.AddListener(() => hide.ChangeState(false));
        hide.onChanged.AddListener(delay.Trigger);
        EngineLoop.Frame();

        Assert.Equal("Welcome! You have chosen the Engine scene. To start, press the start button!", canvas.text.text);
        Assert.False(stage.activeSelf);
        startButton.onClick.Invoke();
        Assert.False(start.activeSelf);
        // The stage is still hidden 55 frames after Start and shown by 65.
        EngineLoop.Frames(55);
        Assert.False(stage.activeSelf);
        EngineLoop.Frames(10);
        Assert.True(stage.activeSelf);
    }

    [Fact]
    public void TheBlurFadesInWhileTheCommandRunsAndFadesOutBeforeItsCanvasCloses()
    {
        BlurTheScene blur = new GameObject("Blur").AddComponent<BlurTheScene>();
        blur.canvas = new GameObject("Blur Canvas");
        blur.OtherElements = new GameObject("Other Elements");
        blur.blurImage = new GameObject("Blur Image", typeof(CanvasGroup));
        blur.blurImage2 = Add<Image>("Tint", blur.canvas).gameObject;
        blur.blur = Add<Image>("Blur", blur.canvas).gameObject;
        (blur.Sound2, blur.Sound3, blur.Sound4) = (new GameObject("Sound 2"), new GameObject("Sound 3"), new GameObject("Sound 4"));
        blur.Elements = new[] { Add<RectTransform>("Bar", blur.canvas).gameObject };
        blur.Command = Add<Text>("Command", blur.canvas);
        // The canvas, the other elements and the three sound objects all start hidden.
        foreach (GameObject go in new[] { blur.canvas, blur.OtherElements, blur.Sound2, blur.Sound3, blur.Sound4 })
            go.SetActive(false);
        CanvasGroup fade = blur.blurImage.GetComponent<CanvasGroup>();
        EngineLoop.Frame();

        // Showing the blur opens the canvas and the other elements at once and shows the command
        // text.
        blur.showBlur(Process.GetCurrentProcess(), "Say: start");
        Assert.True(blur.canvas.activeSelf && blur.OtherElements.activeSelf);
        Assert.Equal("Say: start", blur.Command.text);
        // The fade is part way (alpha 0.5 to 0.8) after 20 frames, with only the first sound stage
        // active, and fully in after 40.
        EngineLoop.Frames(20);
        Assert.InRange(fade.alpha, 0.5f, 0.8f);
        Assert.True(blur.Sound2.activeSelf && !blur.Sound4.activeSelf);
        EngineLoop.Frames(20);
        Assert.Equal(1f, fade.alpha);

        // Hiding fades out first: the canvas is still active 20 frames in and is closed, at alpha
        // 0, after 40.
        blur.hideBlur();
        EngineLoop.Frames(20);
        Assert.True(blur.canvas.activeSelf);
        EngineLoop.Frames(20);
        Assert.Equal(0f, fade.alpha);
        Assert.False(blur.canvas.activeSelf || blur.OtherElements.activeSelf);
    }

    [Fact]
    public void ARunOfACourseOpenedFromTheListIsRecordedUnderTheNameTheListShows()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        File.Copy(ShippedCourse, Path.Combine(dir, "course.json"));
        Directory.SetCurrentDirectory(dir);
        // The user starts with no added trainings and no runs, so the one run recorded must come
        // from the click below.
        SavedUser.instance.currentUser = new UserManager.User { Username = "anna", addedTrainings = new List<UserManager.AddedTrainings>() };
        Button open = CourseButton(new GameObject("Course List"), "course.json").GetComponent<Button>();
        EngineLoop.Frame();

        open.onClick.Invoke();
        Frames(Program.Loaded);
        // Presses the loaded course's start, after which the run is stored.
        GraphTests.PressStart();
        EngineLoop.Frame();

        // The stored run carries the list's file name, course.json.
        Assert.Equal("course.json", UserManager.instance.GetUserByName("anna").trainings.Single().Name);
    }

    [Fact]
    public void ATwoHandToolFollowsBothHandsUntilOneLetsGo()
    {
        // The tool lies on a raised bench.
        ThrowableCanDisable tool = TwoHandTool(out HackedHand right, out HackedHand left, new Vector3(0, 0.5f, 0));
        // Brings the left hand 0.1 behind its grip, so that the two-hand grab is allowed.
        left.transform.position = new Vector3(-0.1f, 1, -0.1f);
        // Hands around a bar: their right axis points up.
        right.transform.rotation = left.transform.rotation = Quaternion.Euler(0, 0, 90);
        Grab(right, tool.gameObject);
        // A few frames for both hands to settle on the grips.
        EngineLoop.Frames(3);

        // The tracked left hand rises a little each frame, then holds still: the tool tilts about
        // the point between the hands.
        for (int i = 0; i < 5; i++)
        {
            // The left hand rises 5 * 0.02 = 0.1 while the right stays at height 1. The grips'
            // midpoint rises by half of that, so the tool ends at y 1.05.
            left.transform.position += new Vector3(0, 0.02f, 0);
            EngineLoop.Frame();
        }
        EngineLoop.Frames(2);
        Assert.True(tool.transform.position == new Vector3(0, 1.05f, 0));

        // Once the right grip opens, further movement of the left hand no longer moves the tool.
        SteamVR_Actions._default.GrabGrip.SetState(right.handType, false);
        left.transform.position += new Vector3(0, 0.02f, 0);
        EngineLoop.Frame();
        Assert.True(tool.transform.position == new Vector3(0, 1.05f, 0));
    }

    [Fact]
    public void AnItemPlacedOnAHookBeforeItsDelayedPickupTellsThePickupOnce()
    {
        new GameObject("ControllerToIris").AddComponent<ControllerToIris>();
        ThrowableCanDisable cup = Item("cup", new Vector3(0, 1, 0));
        // The cup switches its components off on drop and back on afterwards.
        cup.autoDisableEnableOnDrop = true;
        int delayed = 0;
        cup.DelayedOnPickUp = new UnityEvent();
        cup.DelayedOnPickUp.AddListener(() => delayed++);
        LerpToMe hook = new GameObject("Hook").AddComponent<LerpToMe>();
        (hook.skipDestroy, hook.onFinished) = (true, new UnityEvent());
        HackedHand hand = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0, 1, 0));
        EngineLoop.Frame();
        Grab(hand, cup.gameObject);

        // The cup goes onto the hook while its delayed pickup is still pending. Within 90 frames
        // that pickup fires exactly once, and the cup's component is still enabled afterwards.
        hook.DoTheLerp(cup.gameObject);
        EngineLoop.Frames(90);
        Assert.Equal(1, delayed);
        Assert.True(cup.enabled);
    }

    [Fact]
    public void TheTutorialStartsOnceWhileTheHandStaysOnIt()
    {
        // A plain object with a collider and a rigidbody stands for the hand; it starts 5 away
        // from the start trigger.
        GameObject hand = new GameObject("Hand", typeof(BoxCollider), typeof(Rigidbody));
        hand.transform.position = new Vector3(0, 0, 5);
        TutorialStart start = new GameObject("Tutorial Start", typeof(BoxCollider)).AddComponent<TutorialStart>();
        start.GetComponent<BoxCollider>().isTrigger = true;
        (start.selector, start.hudCanvas) = (hand, new GameObject("HUD"));
        start.HandLoader = Add<Image>("Loader", start.gameObject);
        start.HandLoader.color = new Color(1, 1, 1, 0);
        int selected = 0;
        start.onSelected = new UnityEvent();
        start.onSelected.AddListener(() => selected++);
        EngineLoop.Frame();

        // Held on the trigger for 40 frames, the tutorial starts once and shows the HUD.
        hand.transform.position = Vector3.zero;
        EngineLoop.Frames(40);
        Assert.Equal(1, selected);
        Assert.True(start.hudCanvas.activeSelf);
    }

    /// <summary>
    /// Builds a HackedHand of the given side at a position, with an Attach child as the point where
    /// held items are parented.
    /// </summary>
    static HackedHand Hand(string name, SteamVR_Input_Sources type, Vector3 position)
    {
        HackedHand hand = new GameObject(name).AddComponent<HackedHand>();
        hand.handType = type;
        hand.transform.position = position;
        hand.objectAttachmentPoint = new GameObject("Attach").transform;
        hand.objectAttachmentPoint.SetParent(hand.transform, false);
        return hand;
    }

    /// <summary>
    /// The hand hovers the item and closes its grip anew, and keeps it closed.
    /// </summary>
    static void Grab(Hand hand, GameObject item)
    {
        // The hover is set by hand so that the grip press reaches this item. The grip is released
        // for one frame and then pressed, and it stays pressed after the call, so a test that
        // wants to let go clears GrabGrip itself.
        hand.hoveringInteractable = item.GetComponent<Interactable>();
        SteamVR_Actions._default.GrabGrip.SetState(hand.handType, false);
        EngineLoop.Frame();
        SteamVR_Actions._default.GrabGrip.SetState(hand.handType, true);
        EngineLoop.Frame();
        hand.hoveringInteractable = null;
    }

    static void Press(SteamVR_Action_Boolean action, SteamVR_Input_Sources source)
    {
        // One frame down, then one frame up, so the component sees both the press and the release.
        action.SetState(source, true);
        EngineLoop.Frame();
        action.SetState(source, false);
        EngineLoop.Frame();
    }

    static ThrowableCanDisable Item(string name, Vector3 position)
    {
        // A 0.1 cube with a rigidbody, made grabbable by the ThrowableCanDisable added last.
        GameObject item = new GameObject(name, typeof(Rigidbody), typeof(BoxCollider));
        item.transform.position = position;
        item.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
        return item.AddComponent<ThrowableCanDisable>();
    }

    /// <summary>
    /// A two-hand drill at (0, 1, 0) on a bench at the given point, 0.3 long, with its grips 0.1 to either side; the right hand
    /// 0.1 behind its grip, the left one 0.4 further out.
    /// </summary>
    static ThrowableCanDisable TwoHandTool(out HackedHand right, out HackedHand left, Vector3 bench = default)
    {
        // Preview hands on both sides, each with an attach point and a root 0.1 behind it,
        // matching the 0.1 gap between each real hand and its grip.
        PreviewHand preview = new GameObject("Preview Hands").AddComponent<PreviewHand>();
        (preview.rightHand, preview.leftHand) = (PreviewModel("Preview Right"), PreviewModel("Preview Left"));
        ThrowableCanDisable tool = Item("drill", new Vector3(0, 1, 0));
        tool.transform.SetParent(new GameObject("Bench").transform);
        // Moving the bench moves its child, so the tool's world position is set again afterwards
        // to keep it at (0, 1, 0).
        tool.transform.parent.position = bench;
        tool.transform.position = new Vector3(0, 1, 0);
        // Two corner vertices give the mesh bounds of 0.3 by 0.1 by 0.1 around the tool's centre.
        tool.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.15f, -0.05f, -0.05f), new Vector3(0.15f, 0.05f, 0.05f) } };
        tool.gameObject.AddComponent<MeshRenderer>();
        GILES.OffsetHolder grips = tool.gameObject.AddComponent<GILES.OffsetHolder>();
        (grips.Offset, grips.LeftOffset) = (new Vector3(0.1f, 0, 0), new Vector3(-0.1f, 0, 0));
        tool.gameObject.AddComponent<TwoHandGrab>();
        // The right hand is 0.1 behind its grip; the left is at x -0.5, 0.4 further out than its
        // grip.
        right = Hand("RightHand", SteamVR_Input_Sources.RightHand, new Vector3(0.1f, 1, -0.1f));
        left = Hand("LeftHand", SteamVR_Input_Sources.LeftHand, new Vector3(-0.5f, 1, -0.1f));
        (right.otherHand, left.otherHand) = (left, right);
        new GameObject("Root").transform.SetParent(right.transform, false);
        new GameObject("Root").transform.SetParent(left.transform, false);
        // One frame so the new components start before the caller grabs.
        EngineLoop.Frame();
        return tool;
    }

    /// <summary>
    /// A wrench at the bolt (0, 1, 0): its pivot helper at the bolt, the head helper 0.28 along it.
    /// </summary>
    static T Wrench<T>(out GameObject helper) where T : TorqueWrench
    {
        GameObject wrench = new GameObject("Wrench", typeof(Rigidbody));
        // The wrench hangs under a Bolt parent, which the test checks it returns to.
        wrench.transform.SetParent(new GameObject("Bolt").transform);
        wrench.transform.position = new Vector3(0, 1, 0);
        T tool = wrench.AddComponent<T>();
        tool.helper = helper = new GameObject("Helper");
        tool.helper2 = new GameObject("Helper2");
        helper.transform.SetParent(wrench.transform, false);
        tool.helper2.transform.SetParent(wrench.transform, false);
        return tool;
    }

    /// <summary>
    /// Puts the hand on a 0.28 circle around the bolt at that heading and runs a frame.
    /// </summary>
    static void TurnHandTo(Hand hand, float degrees)
    {
        // The heading turns the offset (0, 0, 0.28) about the vertical axis: 0 degrees gives (0,
        // 1, 0.28), 90 gives (0.28, 1, 0), -90 gives (-0.28, 1, 0).
        hand.transform.position = new Vector3(0, 1, 0) + Quaternion.Euler(0, degrees, 0) * new Vector3(0, 0, 0.28f);
        EngineLoop.Frame();
    }

    /// <summary>
    /// A preview hand model: its attach point, and its root bone 0.1 behind it.
    /// </summary>
    static Transform PreviewModel(string name)
    {
        Transform hand = new GameObject(name).transform;
        new GameObject("AttachPoint").transform.SetParent(hand, false);
        Transform root = new GameObject("Root").transform;
        root.SetParent(hand, false);
        root.localPosition = new Vector3(0, 0, -0.1f);
        return hand;
    }

    static VivePointer Pointer(string name, SteamVR_Input_Sources type, Vector3 position)
    {
        GameObject hand = new GameObject(name);
        hand.transform.position = position;
        // The pointer sits on a SteamVR Hand of the given side, which is the source of its pinch
        // and menu actions.
        hand.AddComponent<Hand>().handType = type;
        VivePointer pointer = hand.AddComponent<VivePointer>();
        pointer.line = Add<LineRenderer>("Line", hand);
        pointer.reticleVive = Add<ReticleVive>("Reticle", hand);
        // Rays reach 10 units on all layers.
        pointer.maxDistance = 10;
        pointer.mask = Physics.AllLayers;
        // A default mirror object, which the desktop test replaces with its own desktop.
        pointer.RawImage = new GameObject("Mirror", typeof(RectTransform), typeof(ScreneCapture));
        return pointer;
    }

    /// <summary>
    /// A course button as the course list makes it: the label is the course's file name.
    /// </summary>
    static GameObject CourseButton(GameObject list, string course)
    {
        Button button = Add<Button>("Course Button", list);
        Add<Text>("Label", button.gameObject).text = course;
        // The button carries both the scene loader and the course opener, as the list's prefab
        // would.
        button.gameObject.AddComponent<MenuLoadScene>();
        button.gameObject.AddComponent<OpenCurseButton>();
        return button.gameObject;
    }

    /// <summary>
    /// A statistics row template: each field a child with a caption and a value text.
    /// </summary>
    static GameObject Row(string name, params string[] fields)
    {
        GameObject row = new GameObject(name);
        foreach (string field in fields)
        {
            GameObject cell = new GameObject(field);
            cell.transform.SetParent(row.transform, false);
            Add<Text>("Caption", cell);
            // Caption is added before Value, so Value is child 1, which is the index Value reads.
            Add<Text>("Value", cell);
        }
        // The template stays inactive; the rows built from it are the ones read.
        row.SetActive(false);
        return row;
    }

    /// <summary>
    /// Reads the value text of a named field cell, using the child order that Row sets up.
    /// </summary>
    static string Value(Transform row, string field) => row.Find(field).GetChild(1).GetComponent<Text>().text;

    static T Add<T>(string name, GameObject parent) where T : Component
    {
        // Each object is made with a RectTransform and parented without keeping its world
        // position.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        // Reuses a component the object already has, such as the RectTransform when T is
        // RectTransform, and adds one otherwise.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Sets the serialized private fields the scene fills in.
    /// </summary>
    static void Set(object target, params (string name, object value)[] fields)
    {
        // Each pair is handed to Scenes.Set by field name, so the names must match the target's
        // field names exactly.
        foreach (var (name, value) in fields)
            Scenes.Set(target, name, value);
    }

    /// <summary>
    /// CallerFilePath is this source file's compile-time path, tests/RuntimeTests.cs. Two
    /// GetDirectoryName steps climb from it to the repository root, for example from
    /// /src/app/tests/RuntimeTests.cs to /src/app.
    /// </summary>
    static string Repo([CallerFilePath] string file = "") => Path.GetDirectoryName(Path.GetDirectoryName(file));
}
