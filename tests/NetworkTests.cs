/*
 * Integration tests that drive the networking components through the engine's frame loop against
 * local servers: an in-process backend for login, courses, files and statuses, a relay or raw TCP
 * listener for the pose client, websocket servers for transform sync, and a fed test port for the
 * serial control unit. Each test builds game objects and sets their fields, some private ones
 * through reflection. It then calls Run to pump a coroutine to its end, or Until to pump frames
 * until a condition holds, which also asserts that condition. Client and LoggedIn point a
 * NetworkManager at the backend's Url, and Assets and AddFile build the uploaded-file tree that
 * the uploader saves.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using Relay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The backend client, saving a course to the server, LAN pose sync, websocket transform
/// sync and the serial control unit.
/// </summary>
[Collection("Engine")]
public class NetworkTests : EngineTest
{
    public NetworkTests() : base(false)
    {
        // HttpCookie is used statically, so cookies set by an earlier test would still be there;
        // removing these names gives every test a logged-out start with no selected course type or
        // unsaved flag.
        foreach (string cookie in new[] { "token", "userId", "courseModulTypeId", "modelURL", "baseURL", "unsavedChanges" })
            HttpCookie.RemoveCookie(cookie);
    }

    [Fact]
    public void TrainerLogsInCreatesSavesAndAssignsACourseAndResultsComeBack()
    {
        using var server = new BackendServer();
        server.AddUser("trainer@example.com", "secret", "Trainer", "admin");
        // AddUser returns the new user's id, which is used as the course assignee and checked in
        // the user list below.
        int trainee = server.AddUser("trainee@example.com", "pw", "Trainee", "user");
        var net = Client(server);

        UserManager.WSLogin login = default;
        // Run pumps frames until the Login coroutine ends, and Assert.Fail as the error callback
        // turns any login failure into a test failure.
        Run(net, net.Login("trainer@example.com", "secret", l => login = l, Assert.Fail));
        Assert.Equal("admin", login.user.group.name);
        // The token cookie holds the access token prefixed by "Bearer%20", the URL-encoded form of
        // "Bearer ".
        Assert.Equal("Bearer%20" + login.accessToken, HttpCookie.GetCookie("token"));

        const string data = "{\"nodes\":[\"start\",\"weld\"]}";
        NetworkManager.WSCourse course = default;
        Run(net, net.CreateCurse("Assembly", "", c => course = c));
        Run(net, net.SaveCourse(course.id, data, c => { }));
        Run(net, net.AddUsersToCourse(new[] { trainee }, course.id, () => { }));
        NetworkManager.WSCourses mine = default;
        Run(net, net.GetMyCurses(c => mine = c));
        Assert.Equal("Assembly", mine.courses.Single().name);
        // After SaveCourse, the course data can be read from the client's cache by id without
        // another request.
        Assert.Equal(data, net.GetDataFromIdInCache(course.id.ToString()));

        UserManager.WSUsers users = default;
        // Only the trainee comes back, so the list leaves out the logged-in admin.
        Run(net, net.GetAllUserWOAdmin(u => users = u));
        Assert.Equal(trainee, users.users.Single().id);

        var actions = new UserManager.WSActions { courseId = course.id, userId = trainee, savedActions = new[] { new UserManager.VRAction { actionName = "weld", timeSpent = 4 } } };
        Run(net, net.UploadJson(actions));
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Hungarian culture writes 12.5 as "12,5", so switching to it checks that the status
        // request formats the time culture-invariantly; the server must record "12.5".
        CultureInfo.CurrentCulture = new CultureInfo("hu-HU");
        try { Run(net, net.SetUserCourseStatus(course.id, trainee, 1, true, true, 12.5f, () => { }, () => Assert.Fail("status"))); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal("12.5", server.CourseStatuses.Single()["timeSpent"]);
        // The course is fetched again to see the finished and required counters that the status
        // call changed on the server.
        Run(net, net.GetCurseByID(course.id, c => course = c));
        Assert.Equal(1, course.finishedStudentNumber);
        Assert.Equal(1, course.requiredStudentNumber);
        Assert.Contains("\"weld\"", server.Statistics.Single());
    }

    [Fact]
    public void WrongPasswordFailsWithTheServerMessageAndAQrCodeLogsIn()
    {
        using var server = new BackendServer();
        server.AddUser("trainee@example.com", "pw", "Trainee", "user", "QR-42");
        var net = Client(server);

        string failure = null;
        Run(net, net.Login("trainee@example.com", "wrong", l => Assert.Fail("logged in"), e => failure = e));
        Assert.Equal("Wrong credentials", failure);
        // A failed login leaves the token cookie unset, which GetCookie reports as an empty
        // string.
        Assert.Equal("", HttpCookie.GetCookie("token"));

        UserManager.WSLogin login = default;
        // The QR code is the fifth argument given to AddUser above, so it logs in as that user
        // without a password.
        Run(net, net.LoginWithQR("QR-42", l => login = l, Assert.Fail));
        Assert.Equal("Trainee", login.user.name);
    }

    [Fact]
    public void AnUploadedFileIsListedDownloadedAndDeleted()
    {
        using var server = new BackendServer();
        var net = LoggedIn(server);
        // UploadFileToCurrent targets the current course, so a course is created first to become
        // it.
        Run(net, net.CreateCurse("Files", "d", c => { }));
        // The bytes include 0 and 250, so the round trip must keep the bytes exactly rather than
        // pass them through text.
        byte[] bytes = { 1, 2, 0, 250 };

        NetworkManager.WSFile file = default;
        Run(net, net.UploadFileToCurrent(bytes, "part.stl", false, (NetworkManager.WSFile f) => file = f, () => Assert.Fail("upload")));
        Assert.Equal(new[] { "part.stl" }, CourseFiles(net));
        byte[] downloaded = null;
        Run(net, net.GetFile(file.fileSavedName, b => downloaded = b));
        Assert.Equal(bytes, downloaded);

        Run(net, net.DeleteFileById(file.id, () => { }));
        Assert.Empty(CourseFiles(net));
        bool linked = false;
        // Linking an empty set of files still calls back.
        Run(net, net.SetFilesToCourse(new int[0], () => linked = true));
        Assert.True(linked);
    }

    [Fact]
    public void NewCourseIsSavedWithItsFilesAndTheWebPlayerLoadsItsModel()
    {
        using var server = new BackendServer();
        var net = LoggedIn(server);
        bool editorLoaded = false;
        // Scene 1 is registered as "Editor"; confirming the dialog loads it, and the flag shows
        // that it did.
        EngineLoop.RegisterScene(1, "Editor", () => editorLoaded = true);

        // The assertion below expects this course-type cookie value to give the Quality course
        // type.
        HttpCookie.SetCookie("courseModulTypeId", "2");
        var dialog = new GameObject("New course");
        var helper = dialog.AddComponent<NewCourseHelper>();
        helper.coureName = new GameObject("Name").AddComponent<InputField>();
        helper.courseDesc = new GameObject("Description").AddComponent<InputField>();
        helper.ok = dialog.AddComponent<Button>();
        helper.cg = dialog.AddComponent<CanvasGroup>();
        helper.coureName.text = "Quality check";
        // The click listener is wired by hand because no scene asset sets it up, and invoking
        // onClick runs OkClicked as a real click would.
        helper.ok.onClick.AddListener(helper.OkClicked);
        helper.ok.onClick.Invoke();
        Until(() => editorLoaded);
        Assert.Equal(SavedUser.CourseType.Quality, SavedUser.instance.courseType);
        NetworkManager.WSCourses quality = default;
        Run(net, net.GetQualityMyCurses(c => quality = c));
        // The new course becomes the selected level and is listed among the user's quality
        // courses.
        Assert.Equal(net.selectedLevel.id, quality.courses.Single().id);

        var assets = Assets();
        AddFile(assets, "part.stl", new byte[] { 1, 2, 3 }, false);
        AddFile(assets, "logo.png", new byte[] { 4, 5 }, true);
        var uploader = new GameObject("Uploader").AddComponent<UploadLevelObjects>();
        Run(uploader, uploader.UploadAllFiles());
        // Besides the two uploaded objects, a save also writes a globalTags.gtag file to the
        // course.
        Assert.Equal(new[] { "globalTags.gtag", "logo.png", "part.stl" }, CourseFiles(net).OrderBy(n => n));

        NetworkManager.WSFiles files = default;
        Run(net, net.GetAllFilesForThisCourse(f => files = f, Assert.Fail));
        string model = files.files.Single(f => f.fileName == "part.stl").fileSavedName;
        HttpCookie.SetCookie("modelURL", model);
        HttpCookie.SetCookie("baseURL", server.Url);
        // With net.url pointing at an unused port, the web player can only reach the model through
        // the baseURL and modelURL cookies.
        net.url = "http://127.0.0.1:1/";
        new GameObject("RuntimeTriLibLoader").AddComponent<RuntimeTriLibLoader>();
        new GameObject("Web player").AddComponent<WebGLModelLoader>();
        // The loaded model appears as an object named after its saved file name.
        Until(() => GameObject.Find(model) != null);
        Assert.Equal(new byte[] { 1, 2, 3 }, GameObject.Find(model).GetComponent<UploadedFile>().modelData);

        var table = new GameObject("Table");
        table.AddComponent<WebGLTable>();
        HttpCookie.SetCookie("unsavedChanges", "1");
        new GameObject("Quit").AddComponent<WebGLQuit>();
        // One frame lets the quit component act: it hides the table and clears the unsaved-changes
        // cookie.
        EngineLoop.Frame();
        Assert.False(table.activeSelf);
        Assert.Equal("", HttpCookie.GetCookie("unsavedChanges"));
    }

    [Fact]
    public void SavingAgainReplacesTheTagFileAndQuizAndDropsAQueuedDelete()
    {
        using var server = new BackendServer();
        var net = LoggedIn(server);
        Run(net, net.CreateCurse("Resave", "", c => { }));
        var assets = Assets();
        var quiz = AddFile(assets, "quiz1.qiz", new byte[] { 1 }, false);
        var old = AddFile(assets, "old.stl", new byte[] { 2 }, false);
        AddFile(assets, "help1.hlp", new byte[] { 3 }, true);
        var uploader = new GameObject("Uploader").AddComponent<UploadLevelObjects>();
        Run(uploader, uploader.UploadAllFiles());

        // Changed data on an already saved quiz must replace the stored copy rather than add a
        // second file.
        quiz.modelData = new byte[] { 9 };
        // The delete is queued before the object is destroyed, so the next save removes old.stl
        // from the server.
        uploader.QueueDelete(old.fileName);
        Object.DestroyImmediate(old.gameObject);
        Run(uploader, uploader.UploadAllFiles());

        NetworkManager.WSFiles files = default;
        Run(net, net.GetAllFilesForThisCourse(f => files = f, Assert.Fail));
        // Exactly one quiz file remains and old.stl is gone, while the global help file survives
        // the second save.
        Assert.Equal(new[] { "globalTags.gtag", "help1.hlp", "quiz1.qiz" }, files.files.Select(f => f.fileName).OrderBy(n => n));
        Assert.True(files.files.Single(f => f.fileName == "help1.hlp").global);
        byte[] saved = null;
        Run(net, net.GetFile(files.files.Single(f => f.fileName == "quiz1.qiz").fileSavedName, b => saved = b));
        Assert.Equal(new byte[] { 9 }, saved);

        // A file added again under the deleted name is saved; a save the server fails says so.
        AddFile(assets, "old.stl", new byte[] { 4 }, false);
        Run(uploader, uploader.UploadAllFiles());
        Assert.Contains("old.stl", CourseFiles(net));
        // The popup's private fields are filled by name so it can show the failure; the title is
        // kept to read the message.
        var popup = new GameObject("Popup").AddComponent<PopupManager>();
        var title = new GameObject("Title").AddComponent<Text>();
        Scenes.Set(popup, "titleUi", title);
        Scenes.Set(popup, "textUi", new GameObject("Text").AddComponent<Text>());
        Scenes.Set(popup, "popupWindow", new GameObject("Popup Window"));
        // The unreachable url makes the save request fail, and the uploader reports it through the
        // popup title.
        net.url = "http://127.0.0.1:1/";
        Run(uploader, uploader.UploadAllFiles());
        Assert.Equal("Save failed", title.text);
    }

    [Fact]
    public void TwoClientsExchangePosesThroughTheRelay()
    {
        // The relay is disposed at the end of the test, closing both clients' connection point.
        using var relay = new PoseRelay();
        PoseClient("A", out Transform aHand, out Transform aRemote, out _);
        PoseClient("B", out Transform bHand, out Transform bRemote, out _);
        aHand.position = new Vector3(1, 2, 3);
        bHand.eulerAngles = new Vector3(0, 90, 0);

        // Each client's remote hand mirrors the other's hand: B's remote takes A's position
        // (1,2,3) and A's remote takes B's yaw of 90. DeltaAngle compares yaw modulo 360.
        Until(() => Vector3.Distance(bRemote.position, aHand.position) < 0.01f && Mathf.Abs(Mathf.DeltaAngle(aRemote.eulerAngles.y, 90)) < 0.5f);
    }

    [Fact]
    public void AMessageSplitInsideItsEndMarkerIsStillApplied()
    {
        // The listener takes the place of the hand device that the client connects to.
        var server = new TcpListener(IPAddress.Loopback, 42069);
        server.Start();
        try
        {
            TanodaClient client = PoseClient("A", out _, out _, out Transform finger);
            Task<Socket> accept = server.AcceptSocketAsync();
            Until(() => accept.IsCompleted);
            using Socket device = accept.Result;
            // The message stops inside its end marker: "{E" arrives, and "OS}" follows in a second
            // send.
            device.Send(Encoding.Latin1.GetBytes("{ROTL}0;0;90;0;{E"));
            // Frames and a short sleep give the receive thread time to act; the finger must still
            // be at 0 because the marker is incomplete.
            EngineLoop.Frames(5);
            Thread.Sleep(50);
            Assert.Equal(0f, finger.localEulerAngles.y);
            device.Send(Encoding.Latin1.GetBytes("OS}"));
            Until(() => Mathf.Abs(Mathf.DeltaAngle(finger.localEulerAngles.y, 90)) < 0.5f);

            // The device ending its side ends the receive thread; destroying the client closes its side.
            device.Shutdown(SocketShutdown.Send);
            // The private receiveThread is read by reflection, and Join returns true only if it
            // ends within 5 seconds.
            Assert.True(((Thread)typeof(TanodaClient).GetField("receiveThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client)).Join(5000));
            Object.Destroy(client.gameObject);
            EngineLoop.Frame();
            // Receive returns 0 once the client closes its side; the timeout makes a client that
            // never closes throw instead of hanging the test.
            device.ReceiveTimeout = 5000;
            while (device.Receive(new byte[4096]) > 0) { }
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void DemoClientKeepsExchangingTransformsWithTheServerScript()
    {
        ushort port = FreePort();
        new GameObject("Sync server").AddComponent<WebSocketServerScript>().Port = port;
        var demo = SyncClient(port);
        // lastMessage is private, so it is read by reflection as the game time of the last sent
        // packet.
        FieldInfo last = typeof(WebSocketDemo).GetField("lastMessage", BindingFlags.NonPublic | BindingFlags.Instance);

        // The open sends the first packet; each server answer is answered with a new packet, so
        // the last message time keeps up with the game clock. Unanswered, it stays at the open.
        Until(() => (float)last.GetValue(demo) > 0, RealFrame);
        // The open time is recorded so the next wait proves that packets kept flowing for more
        // than a second after it.
        float opened = (float)last.GetValue(demo);
        Until(() => (float)last.GetValue(demo) > opened + 1f, RealFrame);

        // A client that leaves without a number changes none; the players asking get 0 and 1.
        var replies = new ConcurrentQueue<string>();
        // This client connects and closes without asking for a number, and the players below must
        // still get 0 and 1.
        var viewer = new WebSocketSharp.WebSocket($"ws://127.0.0.1:{port}/sync");
        viewer.Connect();
        viewer.Close();
        for (int i = 0; i < 2; i++)
        {
            var player = new WebSocketSharp.WebSocket($"ws://127.0.0.1:{port}/sync");
            player.OnMessage += (_, e) => replies.Enqueue(e.Data);
            player.Connect();
            // The pause keeps the request from arriving while the server is still opening the
            // session.
            Thread.Sleep(100);
            player.Send("requestPlayerNum");
            // Each reply is awaited before the next player connects, so the replies arrive in
            // order 0 then 1.
            Until(() => replies.Count == i + 1, RealFrame);
        }
        Assert.Equal(new[] { "responsePlayerNum=0", "responsePlayerNum=1" }, replies);
    }

    [Fact]
    public void ThePacketCarriesEachSyncObjectsNameLocalPositionAndAngles()
    {
        ushort port = FreePort();
        var server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Loopback, port, false);
        server.AddWebSocketService<Capture>("/sync");
        server.Start();
        try
        {
            WebSocketDemo demo = SyncClient(port);
            Until(() => !Capture.Packets.IsEmpty, RealFrame);
            byte[] packet = Capture.Packets.First();
            // The first packet has a fixed size of 4096 bytes even though the cube's entry is
            // shorter.
            Assert.Equal(4096, packet.Length);
            // Each entry is a name-length byte, the ASCII name, then six floats: local position
            // x,y,z and local Euler angles. For "Cube" that is 1+4+24 = 29 bytes, with the floats
            // starting at offset 5.
            Assert.Equal(4, packet[0]);
            Assert.Equal("Cube", Encoding.ASCII.GetString(packet, 1, 4));
            float[] values = Enumerable.Range(0, 6).Select(i => BitConverter.ToSingle(packet, 5 + 4 * i)).ToArray();
            // Values are rounded to three places because the stored Euler angles can come back
            // with small float error.
            Assert.Equal(new[] { 1f, 2f, 3f, 0f, 90f, 0f }, values.Select(v => (float)Math.Round(v, 3)));

            // More sync objects than the 4096 bytes hold still go out, in a longer packet.
            for (int i = 0; i < 20; i++)
                new GameObject(new string('x', 250)).AddComponent<SyncThis>();
            // FillSyncList is called again so the client picks up the twenty new objects.
            demo.FillSyncList();
            // The expected length is the cube's 29 bytes plus twenty entries of 1+250+24 = 275
            // bytes, giving 5529, which is longer than 4096.
            Until(() => Capture.Packets.Any(p => p.Length == 29 + 20 * 275), RealFrame);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ControlUnitMessagesReachTheListenerAndCommandsReachTheDevice()
    {
        var unit = new GameObject("Control unit");
        // The object stays inactive while the components are configured, so they are enabled only
        // after port, limit and listener are set.
        unit.SetActive(false);
        var serial = unit.AddComponent<SerialControllerCustomDelimiter>();
        serial.portName = "TEST-PORT";
        serial.maxUnreadMessages = 4;
        serial.messageListener = unit;
        unit.AddComponent<SampleMessageListener>();
        var probe = unit.AddComponent<Received>();
        unit.SetActive(true);

        // Console output is captured to check that reading the port wrote no exception.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Each message byte is followed by byte 90; the listener should receive "1" and "0"
            // with that byte removed.
            SerialThreadBinaryDelimited.FeedDevice("TEST-PORT", (byte)'1', 90, (byte)'0', 90);
            Until(() => probe.Messages.Count == 2);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(new[] { "1", "0" }, probe.Messages);
        Assert.DoesNotContain("Exception", log.ToString());

        serial.SendSerialMessage(new byte[] { 7, 90 });
        byte[] sent = null;
        // ??= keeps the first non-null result, so the loop waits until the written bytes can be
        // taken from the test port.
        Until(() => (sent ??= SerialThreadBinaryDelimited.TakeSent("TEST-PORT")) != null);
        Assert.Equal(new byte[] { 7, 90 }, sent);
        unit.SetActive(false);
    }

    /// <summary>A second listener beside the sample one, to see what the unit hands on.</summary>
    class Received : MonoBehaviour
    {
        /// <summary>
        /// Messages are collected in arrival order for the assertions.
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// The serial controller calls OnMessageArrived on its listener object, which gives this
        /// component the raw bytes to record as ASCII.
        /// </summary>
        void OnMessageArrived(byte[] message) => Messages.Add(Encoding.ASCII.GetString(message));
    }

    /// <summary>Stands where WebSocketServerScript would and keeps the packets it is sent.</summary>
    class Capture : WebSocketSharp.Server.WebSocketBehavior
    {
        /// <summary>
        /// The queue is static because WebSocketSharp creates a behaviour instance for each
        /// session, so the test cannot reach that instance directly.
        /// </summary>
        public static readonly ConcurrentQueue<byte[]> Packets = new ConcurrentQueue<byte[]>();

        /// <summary>
        /// RawData holds the binary frame's bytes unchanged.
        /// </summary>
        protected override void OnMessage(WebSocketSharp.MessageEventArgs e) => Packets.Enqueue(e.RawData);
    }

    /// <summary>
    /// Frame length for the websocket tests: the socket package's server fails (on this runtime)
    /// a packet that arrives while it is still opening the session, which much shorter frames
    /// than the engine's make likely.
    /// </summary>
    const int RealFrame = 16;

    /// <summary>
    /// Builds one SyncThis cube at local position (1,2,3) with yaw 90 and a client aimed at the
    /// port; FillSyncList runs after the cube exists so the cube is included.
    /// </summary>
    static WebSocketDemo SyncClient(ushort port)
    {
        var cube = new GameObject("Cube");
        cube.AddComponent<SyncThis>();
        cube.transform.localPosition = new Vector3(1, 2, 3);
        cube.transform.localEulerAngles = new Vector3(0, 90, 0);
        var demo = new GameObject("Sync").AddComponent<WebSocketDemo>();
        demo.hostIP = "127.0.0.1";
        demo.Port = port;
        demo.FillSyncList();
        return demo;
    }

    /// <summary>
    /// Binding port 0 lets the system choose a free port, and stopping the listener frees it for
    /// the server to use.
    /// </summary>
    static ushort FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        ushort port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// serverIp is private and set by reflection; the client sends its hand, and what it receives
    /// goes to the remote hand and, for device data, the remote finger.
    /// </summary>
    static TanodaClient PoseClient(string name, out Transform hand, out Transform remoteHand, out Transform remoteFinger)
    {
        var client = new GameObject(name).AddComponent<TanodaClient>();
        typeof(TanodaClient).GetField("serverIp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, "127.0.0.1");
        hand = new GameObject(name + " hand").transform;
        remoteHand = new GameObject(name + " remote hand").transform;
        remoteFinger = new GameObject(name + " remote finger").transform;
        client.MyPlayer = new[] { hand };
        client.RemotePlayer = new[] { remoteHand };
        client.MyLocalPlayer = new Transform[0];
        client.RemoteLocalPlayer = new[] { remoteFinger };
        return client;
    }

    /// <summary>
    /// Creates the container for uploaded files and hands it to the file loader; the uploads in
    /// these tests save the files placed under it.
    /// </summary>
    static GameObject Assets()
    {
        var assets = new GameObject("uploaded objects");
        new GameObject("File loader").AddComponent<FileDragAndDrop>().paretnObject = assets;
        return assets;
    }

    /// <summary>
    /// Parents a file object under the container, carrying its name, bytes and global flag.
    /// </summary>
    static UploadedFile AddFile(GameObject assets, string name, byte[] data, bool global)
    {
        var file = new GameObject(name).AddComponent<UploadedFile>();
        file.transform.SetParent(assets.transform);
        file.fileName = name;
        file.modelData = data;
        file.global = global;
        return file;
    }

    /// <summary>
    /// Lists the current course's files from the server by their display names.
    /// </summary>
    static string[] CourseFiles(NetworkManager net)
    {
        NetworkManager.WSFiles files = default;
        Run(net, net.GetAllFilesForThisCourse(f => files = f, Assert.Fail));
        return files.files.Select(f => f.GetFileName()).ToArray();
    }

    static NetworkManager Client(BackendServer server)
    {
        var net = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        net.url = server.Url;
        return net;
    }

    /// <summary>
    /// Registers the trainer and logs in, so each caller starts with a token cookie set.
    /// </summary>
    static NetworkManager LoggedIn(BackendServer server)
    {
        server.AddUser("trainer@example.com", "secret", "Trainer", "admin");
        var net = Client(server);
        Run(net, net.Login("trainer@example.com", "secret", l => { }, Assert.Fail));
        return net;
    }

    /// <summary>Runs the coroutine on the host through the frame loop until it ends.</summary>
    static void Run(MonoBehaviour host, IEnumerator routine)
    {
        // The done flag is set by Then after the routine ends, and Until pumps frames until that
        // happens.
        bool done = false;
        host.StartCoroutine(Then(routine, () => done = true));
        Until(() => done);
    }

    static IEnumerator Then(IEnumerator routine, Action end)
    {
        // Yielding an IEnumerator makes the engine run it as a nested coroutine to its end before
        // end is called.
        yield return routine;
        end();
    }

    /// <summary>Runs frames until the condition holds, at most 3000 frames and 15 seconds.</summary>
    static void Until(Func<bool> condition, int frameMilliseconds = 1)
    {
        // The loop stops at whichever comes first: the condition holding, 3000 frames or 15
        // seconds; the final assertion re-checks the condition, so a timeout fails the test.
        var clock = Stopwatch.StartNew();
        for (int i = 0; i < 3000 && !condition() && clock.Elapsed.TotalSeconds < 15; i++)
        {
            EngineLoop.Frame();
            Thread.Sleep(frameMilliseconds);
        }
        Assert.True(condition());
    }
}
