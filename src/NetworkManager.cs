/*
 * A persistent singleton component that talks to a REST backend through UnityWebRequest. It logs
 * users in, creates, lists, saves and deletes courses, uploads and downloads course files, and
 * posts statistics and course status. Each network operation is a coroutine that callers run with
 * StartCoroutine or yield from another coroutine, and results arrive through callbacks. Most
 * methods only log a failure and never call back. Three fields are shared across calls: the bearer
 * token set at login and added to later requests, selectedLevel, whose id many file calls read and
 * many course calls overwrite, and cachedCourses, filled by the list calls and searched by the
 * cache lookups. Course data is stored as gzip plus Base64, and Decompress lets plain text pass
 * through unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using GILES;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The singleton base supplies the instance used elsewhere. Awake marks the object persistent, so
/// one manager and its token survive scene loads.
/// </summary>
public class NetworkManager : pb_MonoBehaviourSingleton<NetworkManager>
{
    /// <summary>
    /// Shape of a JSON error body. Only Login reads it, and only its message field.
    /// </summary>
    public struct ReturnError
    {
        public int code;
        public string message;
    }

    /// <summary>
    /// JsonUtility can only map an object at the root, so course lists are read as an object
    /// holding a courses array. This struct is also the type of the inspector-visible cache.
    /// </summary>
    [Serializable]
    public struct WSCourses
    {
        public WSCourse[] courses;
    }

    /// <summary>
    /// Envelope for the create and save responses, where the course sits under a "course" key.
    /// </summary>
    [Serializable]
    public struct WSReturnCourse
    {
        public WSCourse course;
    }

    /// <summary>
    /// JsonUtility maps JSON keys to these fields by exact name, so renaming a field silently
    /// leaves it at its default value.
    /// </summary>
    [Serializable]
    public struct WSCourse
    {
        public int id;
        public string name;
        public string description;
        /// <summary>
        /// Course content as text. The server side holds it compressed, and callers get it
        /// decompressed only from the create/save/get-by-id paths and the cache lookups.
        /// </summary>
        public string data;
        public float dataSize;
        public int finishedStudentNumber;
        public int requiredStudentNumber;
        public bool isQuality;
        public string created;
        public string modified;
        public WSFile[] files;
        public int type;
    }

    /// <summary>
    /// A file record from the backend. Equality compares fileName only, while the ordering
    /// operators compare the modified timestamp.
    /// </summary>
    [Serializable]
    public struct WSFile
    {
        public int id;
        public string fileName;
        /// <summary>
        /// Passed to GetFile as the filename query when the bytes are downloaded.
        /// </summary>
        public string fileSavedName;
        public string fileSavedURL;
        public bool global;
        public bool connected;
        public string created;
        public string modified;
        /// <summary>
        /// Routes the stored name through a mail Attachment built with empty content and reads back
        /// its Name. Every display and disk lookup in this class uses this value rather than
        /// fileName directly.
        /// </summary>
        public string GetFileName() => Attachment.CreateAttachmentFromString("", fileName).Name;

        /// <summary>
        /// Two records with different ids but the same fileName count as equal. Any object that is
        /// not a WSFile gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is WSFile))
                return false;
            return fileName == ((WSFile)obj).fileName;
        }

        public static bool operator ==(WSFile a, WSFile b) => a.Equals(b);

        public static bool operator !=(WSFile a, WSFile b) => !(a == b);

        /// <summary>
        /// Both operators run DateTime.Parse on modified using the current culture, which throws on
        /// null or unparsable text.
        /// </summary>
        public static bool operator>(WSFile a, WSFile b) => DateTime.Parse(a.modified) > DateTime.Parse(b.modified);
        public static bool operator<(WSFile a, WSFile b) => DateTime.Parse(a.modified) < DateTime.Parse(b.modified);

        public override string ToString() => string.Format("ID: {0} fileName: {1} fileSavedName: {2} fileSavedURL:{3} Global: {4}", id, GetFileName(), fileSavedName, fileSavedURL, global);
    }

    [Serializable]
    public struct WSFiles
    {
        public WSFile[] files;
    }

    /// <summary>
    /// Relative endpoint paths such as "users/login" are concatenated directly, so this must end
    /// with a slash.
    /// </summary>
    public string url;
    /// <summary>
    /// Replaces url during Awake when demo mode is detected.
    /// </summary>
    public string demoUrl;
    public bool forceDemo;
    /// <summary>
    /// Holds the bare token without the "Bearer " prefix. Each request adds the prefix when it sets
    /// the Authorization header.
    /// </summary>
    [SerializeField] private string currentToken = "";

    /// <summary>
    /// The course currently being worked on. An id of 0 is treated as "no course" by the file-list
    /// methods.
    /// </summary>
    public WSCourse selectedLevel;

    /// <summary>
    /// The last course list fetched by any of the three list calls, with data still compressed.
    /// </summary>
    [SerializeField]
    WSCourses cachedCourses;
    bool working;

    private bool downloadFailed = false;
    private byte failCounter = 0;
    /// <summary>
    /// Full paths using backslash separators, filled by BuildFileTree. Each course load appends the
    /// tree again, but HasFile takes the first match, so repeated entries do not change lookups.
    /// </summary>
    readonly List<string> fileTree = new List<string>();

    /// <summary>
    /// When true, create, save and delete calls skip the network and report success with
    /// selectedLevel. Uploads write to a local folder instead.
    /// </summary>
    bool dontUploadDEV = false;

    /// <summary>
    /// Persistence is set before base.Awake runs. The demo check then switches url to demoUrl if
    /// forceDemo is set, or if the lowercased page URL or executing assembly path contains "demo".
    /// </summary>
    protected override void Awake()
    {
        DontDestroyOnLoad(gameObject);
        base.Awake();

        DontDestroyOnLoad(this);

        Debug.Log(Application.absoluteURL);
        Debug.Log(Assembly.GetExecutingAssembly().Location);
        if (Application.absoluteURL.ToLower().Contains("demo") || forceDemo || Assembly.GetExecutingAssembly().Location.ToLower().Contains("demo"))
        {
            this.url = demoUrl;
            Debug.Log("Using Demo URL");
        }
    }

    /// <summary>
    /// Overwrites the token with a fixed value stored without the prefix. The value is not written
    /// to the cookie.
    /// </summary>
    public void SetAdminToken()
    {
        currentToken =
            "ADMIN_TOKEN_PLACEHOLDER";
    }

    /// <summary>
    /// Strips either the URL-encoded "Bearer%20" prefix used in the token cookie or a plain "Bearer
    /// " prefix. For example, "Bearer%20abc" becomes "abc".
    /// </summary>
    public void SaveToken(string token)
    {
        currentToken = token.Replace("Bearer%20", "").Replace("Bearer ", "");
    }

    /// <summary>
    /// Posts email and password as a form. On success it stores the access token, writes the token
    /// and userId cookies only if no token cookie exists, then calls success. On failure it passes
    /// a message to fail.
    /// </summary>
    public IEnumerator Login(string user, string pw, System.Action<UserManager.WSLogin> success, System.Action<string> fail)
    {
        var form = new WWWForm();
        form.AddField("email", user);
        form.AddField("password", pw);

        using UnityWebRequest www = UnityWebRequest.Post(url + "users/login", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            var errormessage = www.error;
            try
            {
                errormessage = JsonUtility.FromJson<ReturnError>(www.downloadHandler.text).message;
            }
            catch(Exception e)
            {
                Debug.LogError(e);
            }
            fail(errormessage);
        }
        else
        {
            var loggedUser = JsonUtility.FromJson<UserManager.WSLogin>(www.downloadHandler.text);
            currentToken = loggedUser.accessToken;
            // An existing token cookie is left untouched. GetUserById later adopts the cookie's
            // token when it differs from the stored one.
            if (string.IsNullOrEmpty(HttpCookie.GetCookie("token")))
            {
                HttpCookie.SetCookie("token", "Bearer%20" + currentToken);
                HttpCookie.SetCookie("userId", loggedUser.user.id.ToString());

            }

            success(loggedUser);
        }
    }

    public IEnumerator LoginWithQR(string qr, 
        System.Action<UserManager.WSLogin> success, System.Action<string> fail)
    {
        var form = new WWWForm();
        form.AddField("qrcode", qr);

        using UnityWebRequest www = UnityWebRequest.Post(url + "users/login-with-qr", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            fail(www.error);
        }
        else
        {
            var loggedUser = JsonUtility.FromJson<UserManager.WSLogin>(www.downloadHandler.text);
            currentToken = loggedUser.accessToken;
            if (string.IsNullOrEmpty(HttpCookie.GetCookie("token")))
            {
                HttpCookie.SetCookie("token", "Bearer%20" + currentToken);
                HttpCookie.SetCookie("userId", loggedUser.user.id.ToString());

            }

            success(loggedUser);
        }

    }

    /// <summary>
    /// Adds the Authorization header to a request built by the caller. Because of ref, callers must
    /// pass a variable.
    /// </summary>
    public void AuthWebRequest(ref UnityWebRequest req)
    {
        req.SetRequestHeader("Authorization", "Bearer " + currentToken);
    }

    /// <summary>
    /// Creates a course from a name and description. The returned course becomes selectedLevel with
    /// its data decompressed. On failure it only logs, and success is not called.
    /// </summary>
    public IEnumerator CreateCurse(string name, string description,
       System.Action<WSCourse> success)
    {
        if (dontUploadDEV)
        {
            success(selectedLevel);
            yield break;
        }

        var form = new WWWForm();
        form.AddField("name", name);
        // An empty description is sent as a single space, so the field never goes out empty.
        if (description == "")
        {
            description = " ";
        }
        form.AddField("description", description);
        using UnityWebRequest www = UnityWebRequest.Post(url + "course/create-course", form);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            selectedLevel = JsonUtility.FromJson<WSReturnCourse>(www.downloadHandler.text).course;
            selectedLevel.data = Decompress(selectedLevel.data);
            success(selectedLevel);
        }
    }

    /// <summary>
    /// Same steps as CreateCurse, sent to the quality-course create endpoint.
    /// </summary>
    public IEnumerator CreateQualityCurse(string name, string description,
       System.Action<WSCourse> success)
    {
        if (dontUploadDEV)
        {
            success(selectedLevel);
            yield break;
        }

        var form = new WWWForm();
        form.AddField("name", name);
        if (description == "")
        {
            description = " ";
        }
        form.AddField("description", description);
        using UnityWebRequest www = UnityWebRequest.Post(url + "course/create-quality-course", form);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            selectedLevel = JsonUtility.FromJson<WSReturnCourse>(www.downloadHandler.text).course;
            selectedLevel.data = Decompress(selectedLevel.data);
            success(selectedLevel);
        }
    }

    /// <summary>
    /// Same steps as CreateCurse, sent to the digital-twin create endpoint.
    /// </summary>
    public IEnumerator CreateDobotCurse(string name, string description,
       System.Action<WSCourse> success)
    {
        if (dontUploadDEV)
        {
            success(selectedLevel);
            yield break;
        }

        var form = new WWWForm();
        form.AddField("name", name);
        if (description == "")
        {
            description = " ";
        }
        form.AddField("description", description);
        using UnityWebRequest www = UnityWebRequest.Post(url + "course/create-digital-twin-course", form);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            selectedLevel = JsonUtility.FromJson<WSReturnCourse>(www.downloadHandler.text).course;
            selectedLevel.data = Decompress(selectedLevel.data);
            success(selectedLevel);
        }
    }

    /// <summary>Compresses the string.</summary>
    /// <param name="uncompressedString">The uncompressed string.</param>
    /// <returns></returns>
    public string Compress(string uncompressedString)
    {
        // Encodes the text as UTF-8, gzips it at the Fastest level and returns Base64. An empty
        // string still yields a non-empty Base64 gzip stream.
        byte[] compressedBytes;

        using (var uncompressedStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(uncompressedString)))
        {
            using (var compressedStream = new MemoryStream())
            {
                // The using block must close the GZipStream before ToArray is read, because
                // closing writes the gzip trailer. MemoryStream.ToArray still works after the
                // stream is closed.
                using (var compressorStream = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionLevel.Fastest))
                {
                    uncompressedStream.CopyTo(compressorStream);
                }

                // we cannot use compressedStream.GetBuffer() here, because a) it may contain uninitialized memory after the end of the data, and b) it may be larger than the data we put into it
                compressedBytes = compressedStream.ToArray();
            }
        }

        // Convert to Base64 string
        return Convert.ToBase64String(compressedBytes);
    }

    /// <summary>Decompresses the string.</summary>
    /// <param name="compressedString">The compressed text.</param>
    /// <returns></returns>
    public string Decompress(string compressedString)
    {
        // Reverses Compress by decoding Base64, gunzipping and decoding UTF-8. Any failure, such
        // as text that is not Base64 or not gzip, falls through and returns the input unchanged.
        // Null input also comes back as null, because the Base64 decoder throws and the exception
        // is caught.
        try
        {
            byte[] decompressedBytes;

            var compressedStream = new MemoryStream(Convert.FromBase64String(compressedString));

            using (var decompressorStream = new System.IO.Compression.GZipStream(compressedStream, System.IO.Compression.CompressionMode.Decompress))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    decompressorStream.CopyTo(decompressedStream);

                    decompressedBytes = decompressedStream.ToArray();
                }
            }

            return System.Text.Encoding.UTF8.GetString(decompressedBytes);
        }
        catch (Exception)
        {
        }

        return compressedString;
    }

    /// <summary>
    /// Checks reachability first. With no network it shows a popup, hides the loading window and
    /// ends without any callback. Otherwise it compresses data, posts it, and replaces
    /// selectedLevel with the returned course.
    /// </summary>
    public IEnumerator SaveCourse(int id, string data,
        System.Action<WSCourse> success)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupManager.instance.ShowPopup("NO_NETWORK", "NO_NETWORK_MESSAGE");
            LoadingManager.instance.HideWindow(false);
            yield break;
        }
        if (dontUploadDEV)
        {
            success(selectedLevel);
            yield break;
        }
        var form = new WWWForm();
        form.AddField("courseId", id);
        form.AddField("data", Compress(data));
        using UnityWebRequest www = UnityWebRequest.Post(url + "course/save-course", form);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            selectedLevel = JsonUtility.FromJson<WSReturnCourse>(www.downloadHandler.text).course;
            selectedLevel.data = Decompress(selectedLevel.data);
            success(selectedLevel);
        }
    }

    /// <summary>
    /// Posts data exactly as given, with no compression. The response still goes through
    /// Decompress, which returns plain data unchanged.
    /// </summary>
    IEnumerator SaveUncompressedCourse(int id, string data,
        System.Action<WSCourse> success)
    {
        if (dontUploadDEV)
        {
            success(selectedLevel);
            yield break;
        }
        var form = new WWWForm();
        form.AddField("courseId", id);
        form.AddField("data", data);
        using UnityWebRequest www = UnityWebRequest.Post(url + "course/save-course", form);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            selectedLevel = JsonUtility.FromJson<WSReturnCourse>(www.downloadHandler.text).course;
            selectedLevel.data = Decompress(selectedLevel.data);
            success(selectedLevel);
        }
    }

    /// <summary>
    /// The ids travel as one form field formatted as a JSON-style array. For example {4, 9} becomes
    /// "[4,9]" and an empty array becomes "[]".
    /// </summary>
    public IEnumerator AddUsersToCourse(int[] userIds, int courseId, Action success)
    {
        var form = new WWWForm();
        form.AddField("courseId", courseId);

        var userIdsAsString = "[" + string.Join(",", userIds) + "]";

        form.AddField("userIds", userIdsAsString);

        using UnityWebRequest www = UnityWebRequest.Post(url + "course/add-users-to-course", form);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            //Success
            success();
        }
    }

    /// <summary>
    /// Stores the response in cachedCourses before calling success. Course data stays compressed
    /// until a cache lookup decompresses it.
    /// </summary>
    public IEnumerator GetMyCurses(System.Action<WSCourses> success)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url + "course/all-by-user");
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            cachedCourses = JsonUtility.FromJson<WSCourses>(www.downloadHandler.text);
            success(cachedCourses);
        }
    }

    /// <summary>
    /// Overwrites the same cachedCourses as GetMyCurses. The cache lookups then search whichever
    /// list was fetched last.
    /// </summary>
    public IEnumerator GetQualityMyCurses(System.Action<WSCourses> success)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url + "course/quality-all-by-user");
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            cachedCourses = JsonUtility.FromJson<WSCourses>(www.downloadHandler.text);
            success(cachedCourses);
        }
    }

    public IEnumerator GetDobotMyCurses(System.Action<WSCourses> success)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url + "course/digital-twin-all-by-user");
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            cachedCourses = JsonUtility.FromJson<WSCourses>(www.downloadHandler.text);
            success(cachedCourses);
        }
    }

    /// <summary>
    /// The server returns a bare JSON array, so the text is wrapped as {"files": ...} before
    /// parsing, because JsonUtility needs an object at the root.
    /// </summary>
    public IEnumerator GetGlobalFiles(System.Action<WSFiles> success)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url + "files");
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            WSFiles files = JsonUtility.FromJson<WSFiles>("{\"files\": " + www.downloadHandler.text + "}");
            success(files);
        }
    }


    /// <summary>
    /// Linear search for the first course whose name matches exactly. As a side effect, the match
    /// becomes selectedLevel with decompressed data. Returns "" when nothing matches.
    /// cachedCourses.courses must be non-null.
    /// </summary>
    public string GetDataFromCourseNameInCache(string name)
    {
        foreach (var course in cachedCourses.courses)
        {
            if (name == course.name)
            {
                selectedLevel = course;
                selectedLevel.data = Decompress(selectedLevel.data);
                return selectedLevel.data;
            }
        }
        return "";
    }

    /// <summary>
    /// The id text is parsed with Convert.ToInt32 on each pass. Non-numeric text throws
    /// FormatException, and null parses as 0. On a match, selectedLevel is replaced just as in the
    /// name lookup.
    /// </summary>
    public string GetDataFromIdInCache(string id)
    {
        foreach (var course in cachedCourses.courses)
        {
            if (Convert.ToInt32(id) == course.id)
            {
                selectedLevel = course;
                selectedLevel.data = Decompress(selectedLevel.data);
                return selectedLevel.data;
            }
        }
        return "";
    }

    /// <summary>
    /// Returns the matching course with decompressed data and sets it as selectedLevel. With no
    /// match it returns a default course with id 0 and leaves selectedLevel as it was.
    /// </summary>
    public WSCourse GetCourseFromIdInCache(string id)
    {
        foreach (var course in cachedCourses.courses)
        {
            if (Convert.ToInt32(id) == course.id)
            {
                selectedLevel = course;
                selectedLevel.data = Decompress(selectedLevel.data);
                return selectedLevel;
            }
        }
        return new WSCourse();
    }

    /// <summary>
    /// Parses the response as a single course and decompresses its data. Unlike the create and save
    /// calls, it does not change selectedLevel.
    /// </summary>
    public IEnumerator GetCurseByID(int id, System.Action<WSCourse> success)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url + "course/all-by-user/" + id);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            var course = JsonUtility.FromJson<WSCourse>(www.downloadHandler.text);
            course.data = Decompress(course.data);
            success(course);
        }
    }

    public IEnumerator DeleteCurseByID(int id, System.Action success)
    {
        using UnityWebRequest www = UnityWebRequest.Delete(url + "course/delete-course-by-id/" + id);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            success();
        }
    }

    /// <summary>
    /// UnityWebRequest.Delete sends no body, so the form bytes are attached through a raw upload
    /// handler and the form's headers are copied so the server receives its content type. The
    /// course id comes from selectedLevel.
    /// </summary>
    public IEnumerator DeleteFileByName(string fileName, System.Action success)
    {
        var form = new WWWForm();
        form.AddField("courseId", selectedLevel.id);
        form.AddField("fileName", fileName);
        byte[] formData = null;

        formData = form.data;
        if (formData.Length == 0)
        {
            formData = null;
        }

        using UnityWebRequest www = UnityWebRequest.Delete(url + "files/delete-file");

        www.uploadHandler = new UploadHandlerRaw(formData);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        foreach (var header in form.headers)
        {
            www.SetRequestHeader(header.Key, header.Value);
        }

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            success();
        }
    }

    /// <summary>
    /// Sends the file id and course id both in the URL path and in the form body. The base address
    /// is demoUrl when forceDemo is set, otherwise url. failed is optional.
    /// </summary>
    public IEnumerator DeleteFileById(int fileId, System.Action success, System.Action failed = null)
    {
        if (dontUploadDEV)
        {
            success();
            yield break;
        }

        var form = new WWWForm();
        form.AddField("courseId", selectedLevel.id);
        form.AddField("fileId", fileId);
        byte[] formData = null;

        formData = form.data;
        if (formData.Length == 0)
        {
            formData = null;
        }

        using UnityWebRequest www = UnityWebRequest.Delete(String.Format("{0}files/delete-file-by-id/{1}/{2}",forceDemo ? demoUrl : url, fileId, selectedLevel.id));

        www.uploadHandler = new UploadHandlerRaw(formData);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        foreach (var header in form.headers)
        {
            www.SetRequestHeader(header.Key, header.Value);
        }

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(String.Format("Failed to delete file id: {0}",fileId));
            Debug.LogError(www.error);
            failed?.Invoke();
        }
        else
        {
            success();
        }
    }

    /// <summary>
    /// Like DeleteFileById but without a course id, since a global file is not tied to a course.
    /// </summary>
    public IEnumerator DeleteGlobalFileById(int fileId, System.Action success)
    {
        if (dontUploadDEV)
        {
            success();
            yield break;
        }

        var form = new WWWForm();
        form.AddField("fileId", fileId);
        byte[] formData = null;

        formData = form.data;
        if (formData.Length == 0)
        {
            formData = null;
        }

        using UnityWebRequest www = UnityWebRequest.Delete(String.Format("{0}files/delete-file-by-id/{1}", url, fileId));

        www.uploadHandler = new UploadHandlerRaw(formData);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        foreach (var header in form.headers)
        {
            www.SetRequestHeader(header.Key, header.Value);
        }

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            success();
        }
    }

    /// <summary>
    /// With no selected course it reports success at once. Otherwise it fetches the course's file
    /// list, indexes StreamingAssets, and hands each non-global file to the scene's
    /// FileDragAndDrop, taking it from disk or downloading it. success runs after the loop, even if
    /// some downloads only logged errors.
    /// </summary>
    public IEnumerator LoadAllFilesForThisCourse(Action success, Action<string> failed)
    {
        if (selectedLevel.id == 0)
        {
            success();
            yield break;
        }

        using UnityWebRequest www = UnityWebRequest.Get(url + "files/get-file-list-by-course-id/" + selectedLevel.id);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            failed(www.error);
        }
        else
        {
            var fileLoader = FindObjectOfType<FileDragAndDrop>();
            WSFiles files = JsonUtility.FromJson<WSFiles>(www.downloadHandler.text);

            // The disk index has to exist before HasFile is called inside the loop below.
            BuildFileTree(new[] { Application.streamingAssetsPath });

            foreach (WSFile file in files.files)
            {

                if (!file.global)
                {
                    string path;
                    // Files with .hlp or .qiz extensions are downloaded even when a local copy
                    // exists. Path.GetExtension returns the extension with its dot, such as
                    // ".qiz", and EndsWith matches it.
                    if (HasFile(file.GetFileName(), out path) && !Path.GetExtension(file.GetFileName()).EndsWith("hlp") && !Path.GetExtension(file.GetFileName()).EndsWith("qiz"))
                    {
                        Debug.Log($"Has File \'{file.GetFileName()}\' on disk, loading it from there.");
                        fileLoader.OnFileData(File.ReadAllBytes(path), file.GetFileName(), file.modified, new WSFile { fileSavedURL = path });
                    }
                    else
                    {
                        Debug.Log($"Downloading File \'{file.GetFileName()}\' now...");

                        // Yielding the nested coroutine makes the downloads run one after another.
                        // Each lambda captures its own iteration's file, because a foreach
                        // variable is fresh on each pass.
                        yield return GetFile(file.fileSavedName, (bytes) =>
                        {
                            Debug.Log(String.Format("File {0} downloaded!", file.GetFileName()));
                            fileLoader.OnFileData(bytes, file.GetFileName(), file.modified, file);
                        });
                    }
                }

            }

            success();
        }
    }

    /// <summary>
    /// Waits for the global list. If that request fails, its callback never runs and the list stays
    /// empty, so no files load but the loading flags and rebuild still run before success. Global
    /// files are not filtered by extension.
    /// </summary>
    public IEnumerator LoadAllGlobalFiles(Action success, Action<string> failed)
    {
        var fileLoader = FindObjectOfType<FileDragAndDrop>();
        WSFile[] list = new WSFile[0];
        yield return GetGlobalFiles((retlist) =>
        {
            list = retlist.files;
        });

        foreach (WSFile file in list)
        {
            string path;
            if (HasFile(file.GetFileName(), out path))
            {
                Debug.Log($"Has File \'{file.GetFileName()}\' on disk, loading it from there.");
                fileLoader.OnFileData(File.ReadAllBytes(path), file.GetFileName(), file.modified, new WSFile { fileSavedURL = path }, true);
            }
            else
                yield return GetFile(file.fileSavedName, (bytes) =>
                {
                    fileLoader.OnFileData(bytes, file.GetFileName(), file.modified, file, true);
                });

        }

        fileLoader.SetLoading(false);
        LoadingManager.instance.MainLoading = false;
        yield return fileLoader.LateRebuild();
        success();
    }

    public string WSFileToUrl(WSFile file)
    {
        if (file.fileSavedURL == null) return "";

        if (file.fileName == null) return file.fileSavedURL;

        return url + file.fileSavedURL.Remove(0, 1);
    }

    /// <summary>
    /// Depth-first walk. A directory is expanded into its files and then its subfolders, and any
    /// path that is not an existing directory is added as a file. Forward slashes become
    /// backslashes so HasFile can split names on '\\'.
    /// </summary>
    private void BuildFileTree(string[] aFiles)
    {
        foreach (string file in aFiles)
        {
            if (Directory.Exists(file))
            {
                string[] files = Directory.GetFiles(file);
                string[] folders = Directory.GetDirectories(file);
                BuildFileTree(files);
                BuildFileTree(folders);
            }
            else
            {
                fileTree.Add(file.Replace('/', '\\'));
            }
        }
    }

    /// <summary>
    /// Compares the part after the last backslash with fileName, ignoring case through ToLower. The
    /// first match wins. path is "" when nothing is found.
    /// </summary>
    private bool HasFile(string fileName, out string path)
    {
        path = "";
        foreach (string f in fileTree)
        {
            if (fileName.ToLower() == f.Substring(f.LastIndexOf('\\') + 1).ToLower())
            {
                path = f;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike LoadAllFilesForThisCourse, a missing course (id 0) is reported through failed with a
    /// message, and the parsed list is handed to success without loading anything.
    /// </summary>
    public IEnumerator GetAllFilesForThisCourse(System.Action<WSFiles> success, System.Action<string> failed)
    {
        if (selectedLevel.id == 0)
        {
            failed("level ID is 0");
            yield break;
        }

        using UnityWebRequest www = UnityWebRequest.Get(url + "files/get-file-list-by-course-id/" + selectedLevel.id);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            failed(www.error);
        }
        else
        {
            WSFiles files = JsonUtility.FromJson<WSFiles>(www.downloadHandler.text);
            success(files);
        }
    }

    //userId erquest
    public IEnumerator GetUserById(int id, System.Action<UserManager.WSUser> success, System.Action<string> failed)
    {
        // Before the request, the stored token is brought in line with the token cookie. A
        // non-empty cookie that does not contain the current token replaces it through SaveToken.
        // The catch also covers a null cookie, because Contains runs before the IsNullOrEmpty
        // check.
        try // Make suretoken are match
        {
            string cookie = HttpCookie.GetCookie("token");
            if (!cookie.Contains(currentToken) && !string.IsNullOrEmpty(cookie))
            {
                Debug.Log("MiARák: tokens does not match");
                SaveToken(cookie);
            }
        }
        catch (System.Exception)
        { }

        using UnityWebRequest www = UnityWebRequest.Get(url + "users/user-by-id?userId=" + id);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            failed(www.error);
        }
        else
        {
            UserManager.WSUser user = JsonUtility.FromJson<UserManager.WSUser>(www.downloadHandler.text);
            success(user);
        }
    }

    /// <summary>
    /// Downloads raw bytes by saved filename. The Authorization header is added only when the token
    /// is not the empty string. On failure it only logs, so the caller's callback is skipped while
    /// the yield still completes.
    /// </summary>
    public IEnumerator GetFile(string name, System.Action<byte[]> success)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url + "files/get-by-filename?filename=" + name);
        if (currentToken != "")
            www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            success(www.downloadHandler.data);
        }
    }

    /// <summary>
    /// Waits one frame, then posts wsActions serialized by JsonUtility. The upload handler is
    /// replaced with the UTF-8 bytes of that JSON and Content-Type is set to JSON. Failures log
    /// both the error and the server's response body.
    /// </summary>
    public IEnumerator UploadJson(UserManager.WSActions wsActions)
    {
        yield return null;

        WWWForm form = new WWWForm();
        form.headers.Clear();
        form.headers["Content-Type"] = "application/json";
        form.AddField("courseId", selectedLevel.id);
        form.AddField("userId", wsActions.userId);
        form.AddField("savedActions", wsActions.ActionsToArray());
        string json = JsonUtility.ToJson(wsActions);
        using UnityWebRequest www = UnityWebRequest.Post(url + "statistics/create-tact-statistics", json);

        www.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(json));

        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            Debug.LogError(www.downloadHandler.text);
        }
        else
        {
            Debug.Log("all ok");
        }
    }

    //user registration from cms

    public IEnumerator AddUser(string email, string name, int groupId,
        System.Action<UserManager.WSUser> success)
    {
        // Registers a user with email, name and group id. success receives the parsed user record
        // and is skipped on failure.
        var form = new WWWForm();
        form.AddField("email", email);
        form.AddField("name", name);
        form.AddField("groupId", groupId);

        using UnityWebRequest www = UnityWebRequest.Post(url + "users/registration-from-cms", form);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            success(JsonUtility.FromJson<UserManager.WSUser>(www.downloadHandler.text));
        }
    }


    /// <summary>
    /// Convenience overload that targets the selected course's id.
    /// </summary>
    public IEnumerator SetFilesToCourse(int[] fileIdArray, Action success = null)
    {
        yield return SetFilesToCourse(selectedLevel.id, fileIdArray, success);
    }

    /// <summary>
    /// Builds the id list by hand. For example {3, 7} gives "[3,7]" and an empty array gives "[]".
    /// The body becomes {"courseId":5,"fileIds" :[3,7]} for course 5 and is sent as JSON with PUT.
    /// A null array throws before any request.
    /// </summary>
    public IEnumerator SetFilesToCourse(int courseId, int[] fileIdArray, Action success = null)
    {
        string filelist = fileIdArray.Length == 0 ? "[]" : "[";
        for (int i = 0; i < fileIdArray.Length; i++)
        {
            var id = fileIdArray[i];
            if (i + 1 >= fileIdArray.Length)
            {
                filelist += String.Format("{0}]", id);
            }
            else
            {
                filelist += String.Format("{0},", id);
            }
        }
        Debug.Log("setfiles: " + filelist);

        // Doubled braces are String.Format escapes that produce literal braces around the JSON
        // object.
        string body = String.Format("{{\"courseId\":{0},\"fileIds\" :{1}}}", courseId, filelist);
        using UnityWebRequest www = UnityWebRequest.Put(url + "course/set-file-to-course", body);
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            success?.Invoke();
        }
    }

    /// <summary>
    /// The response is a bare array, so it is wrapped under "users" before parsing. The full
    /// response text is logged before parsing.
    /// </summary>
    public IEnumerator GetAllUserWOAdmin(System.Action<UserManager.WSUsers> success)
    {
        using UnityWebRequest www = UnityWebRequest.Get(url + "users/get-all-without-admin");
        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
        }
        else
        {
            Debug.Log("Success! :D");
            Debug.Log(www.downloadHandler.text);
            UserManager.WSUsers users =
                JsonUtility.FromJson<UserManager.WSUsers>("{\"users\":" + www.downloadHandler.text + "}");
            success(users);
        }
    }

    #region FILE
    //file Request
    public IEnumerator UploadFileToCurrent(byte[] file, string filename, bool global, System.Action onSuccess, System.Action onFailed)
    {
        // Adapts a parameterless success callback by discarding the uploaded file record.
        yield return UploadFileToCourse(selectedLevel.id, file, filename, global, (x) => onSuccess(), onFailed);
    }
    /// <summary>
    /// Uploads to the selected course and passes the created file record to onSuccess.
    /// </summary>
    public IEnumerator UploadFileToCurrent(byte[] file, string filename, bool global, System.Action<WSFile> onSuccess, System.Action onFailed)
    {
        yield return UploadFileToCourse(selectedLevel.id, file, filename, global, onSuccess, onFailed);
    }

    //file Request
    public IEnumerator UploadFileToCourse(int courseId, byte[] file, string filename, bool global, System.Action<WSFile> onSuccess, System.Action onFailed)
    {
        // In dontUploadDEV mode the bytes are written to a local folder under the part of filename
        // after the last backslash, and onSuccess gets an empty record. Otherwise the form carries
        // courseId, the file, and isGlobal as lowercase "true" or "false".
        if (dontUploadDEV)
        {
            File.WriteAllBytes(@"E:\aaaaaa\" + filename.Substring(filename.LastIndexOf('\\') + 1), file);
            onSuccess(new WSFile());
            yield break;
        }
        var form = new WWWForm();
        form.AddField("courseId", courseId);
        form.AddBinaryData("file", file, filename);
        form.AddField("isGlobal", global ? "true" : "false");
        byte[] formData = null;

        formData = form.data;
        if (formData.Length == 0)
        {
            formData = null;
        }

        // Reports the whole multipart body size in human-readable units through GetSizeInMemory.
        Debug.Log("Uploading file: " + filename + " size: " + GetSizeInMemory(formData.Length));

        using UnityWebRequest www = UnityWebRequest.Post(url + "files/upload-file/" + courseId, form);

        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        // The raw handler carries exactly the bytes computed from form.data above.
        www.uploadHandler = new UploadHandlerRaw(formData);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            onFailed();
        }
        else
        {
            // The response body is parsed as the new file's record, including the id used by the
            // delete and set-files calls.
            onSuccess(JsonUtility.FromJson<WSFile>(www.downloadHandler.text));
        }
    }

    /// <summary>
    /// Divides by 1024 until the value drops below 1024 or reaches TB, then formats with up to two
    /// decimals in the current culture. For example, 1536 gives "1.5 KB", 5000000 gives "4.77 MB",
    /// and 0 gives "0 B".
    /// </summary>
    private string GetSizeInMemory(long bytesize)
    {
        string[] Size = { "B", "KB", "MB", "GB", "TB" };
        double len = Convert.ToDouble(bytesize);
        int order = 0;
        while (len >= 1024 && order < Size.Length - 1)
        {
            order++;
            len = len / 1024;
        }
        return String.Format(System.Globalization.CultureInfo.CurrentCulture,"{0:0.##} {1}", len, Size[order]);
    }
    #endregion

    #region Set user status
    /// <summary>
    /// The bools go out through ToString as "True" or "False", capitalized unlike isGlobal in
    /// uploads. timeSpent uses the invariant culture, so 12.5 is always sent as "12.5" whatever the
    /// locale. Both callbacks are optional.
    /// </summary>
    public IEnumerator SetUserCourseStatus(int courseId, int userId, int courseTypeId, bool isSuccess, bool isFinished, float timeSpent, System.Action onSuccess, System.Action onFailed)
    {
        var form = new WWWForm();
        form.AddField("courseId", courseId);
        form.AddField("userId", userId);
        form.AddField("courseTypeId", courseTypeId);
        form.AddField("isSuccess", isSuccess.ToString());
        form.AddField("isFinished", isFinished.ToString());
        form.AddField("timeSpent", timeSpent.ToString(System.Globalization.CultureInfo.InvariantCulture));
        byte[] formData = null;

        formData = form.data;
        if (formData.Length == 0)
        {
            formData = null;
        }

        using UnityWebRequest www = UnityWebRequest.Post(url + "course/set-user-course-status", form);

        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        www.uploadHandler = new UploadHandlerRaw(formData);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            onFailed?.Invoke();
        }
        else
        {
            onSuccess?.Invoke();
        }
    }
    /// <summary>
    /// Fills in the selected course id and the saved user's id. A courseTypeId of -1 ends the
    /// coroutine without a request and without calling either callback.
    /// </summary>
    public IEnumerator SetUserCourseStatus(int courseTypeId, bool isSuccess, bool isFinished, float timeSpent, System.Action onSuccess, System.Action onFailed)
    {
        if (courseTypeId == -1)
        {
            Debug.Log("TODO: courseTypeId with -1");
            yield break;
        }
        yield return SetUserCourseStatus(selectedLevel.id, SavedUser.instance.wsUser.Value.id, courseTypeId, isSuccess, isFinished, timeSpent, onSuccess, onFailed);
    }
    #endregion

    #region screenshot
    /// <summary>
    /// Sends the image bytes as a "file" field with no filename, posted against the selected
    /// course's id. dontUploadDEV writes the bytes to a local file instead.
    /// </summary>
    public IEnumerator UploadScreenshotCourse(byte[] file, System.Action onSuccess, System.Action onFailed)
    {
        if (dontUploadDEV)
        {
            File.WriteAllBytes(@"E:\aaaaaa\" + "screenshot.png", file);
            onSuccess();
            yield break;
        }
        var form = new WWWForm();
        form.AddBinaryData("file", file);
        byte[] formData = null;

        formData = form.data;
        if (formData.Length == 0)
        {
            formData = null;
        }

        using UnityWebRequest www = UnityWebRequest.Post(url + "files/upload-image-to-ducument/" + selectedLevel.id, form);

        www.SetRequestHeader("Authorization", "Bearer " + currentToken);
        www.uploadHandler = new UploadHandlerRaw(formData);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            onFailed();
        }
        else
        {
            onSuccess();
        }
    }
    #endregion

    /// <summary>
    /// Returns names and fills ids in the same order, so names[i] and ids[i] describe the same
    /// course.
    /// </summary>
    public List<string> CourseArrayToNameList(WSCourses courses, out List<int> ids)
    {
        List<string> names = new List<string>();
        ids = new List<int>();
        foreach (var course in courses.courses)
        {
            names.Add(course.name);
            ids.Add(course.id);
        }

        return names;
    }

    #region TESTING
    /// <summary>
    /// Inspector buttons for manual checks start here. The NaughtyAttributes Button attribute shows
    /// each method as a clickable button on the component.
    /// </summary>
    [NaughtyAttributes.Button]
    public void LoginTeszt()
    {
        StartCoroutine(Login("admin@test.example", "PASSWORD_PLACEHOLDER", (s) =>
        {
            Debug.Log(s.user.group.name);
        }, Debug.LogError));
    }
    [NaughtyAttributes.Button]
    public void GetMyCursesTeszt()
    {
        StartCoroutine(GetMyCurses((courses) =>
        {
            Debug.Log(courses);
        }));
    }
    /// <summary>
    /// Uploads a local image to course 23 and logs only whether it succeeded.
    /// </summary>
    [NaughtyAttributes.Button]
    public void UploadTeszt()
    {
        StartCoroutine(UploadFileToCourse(23, File.ReadAllBytes(@"C:\Users\UnityTeam\Desktop\dev.png"), "teszt.png", false, (x) =>
        {
            Debug.Log("success!");
        },
        () =>
        {
            Debug.Log("fail :(");
        }));
    }

    [NaughtyAttributes.Button]
    void DownloadDemos()
    {
        StartCoroutine(BackupDemos());
    }

    /// <summary>
    /// Fetches the user's courses. For each course whose lowercased name contains the given
    /// substring, it writes the course data to a JSON file and downloads each attached file into a
    /// folder named after the course.
    /// </summary>
    IEnumerator BackupDemos()
    {
        WSCourses courses = default;
        yield return GetMyCurses((c) =>
        {
            courses = c;
        });

        foreach (var course in courses.courses)
        {
            if (course.name.ToLower().Contains("tolltarto")) 
            {
                // The data is written as received from the list endpoint, so it is still in
                // compressed form.
                File.WriteAllText(Path.Combine("E:\\backup", course.name) + ".json", course.data);
                if (course.files != null)
                {
                    Directory.CreateDirectory(Path.Combine("E:\\backup", course.name));
                    foreach (var file in course.files)
                    {
                        // Downloads run one after another. Each callback writes under the current
                        // course's folder using the file's display name.
                        yield return GetFile(file.fileSavedName, (bytes) =>
                        {
                            File.WriteAllBytes(Path.Combine("E:\\backup", course.name, file.GetFileName()), bytes);
                        });
                    }
                }
            }
        }
    }



    /// <summary>
    /// Uploads a local quiz file to course 7.
    /// </summary>
    [NaughtyAttributes.Button]
    public void UploadTeszt2()
    {
        StartCoroutine(UploadFileToCourse(7, File.ReadAllBytes(@"E:\quiz1.qiz"), 
            "quiz1.qiz", false, (x) =>
            {
                Debug.Log("success!");
            },
            () =>
            {
                Debug.Log("fail :(");
            }));
    }

    /// <summary>
    /// Inspector-editable id used by the DeleteID button below.
    /// </summary>
    public int deleteFileID;
    [NaughtyAttributes.Button]
    void DeleteID()
    {
        StartCoroutine(DeleteFileById(deleteFileID, () =>
        {
            Debug.Log("success!");
        }));
    }

    [NaughtyAttributes.Button]
    public void DeleteTeszt2()
    {
        StartCoroutine(DeleteFileById(61,   () =>
        {
            Debug.Log("success!");
        }));
    }


    /// <summary>
    /// Runs a real course fetch but ignores its result. It then parses an inline sample list and
    /// logs the first name from CourseArrayToNameList.
    /// </summary>
    [NaughtyAttributes.Button]
    public void GetMyCursesTesztLocal()
    {
        StartCoroutine(GetMyCurses((courses) =>
       {
           List<int> ids;

           Debug.Log(CourseArrayToNameList(JsonUtility.FromJson<WSCourses>
               ("{\"courses\":[{\"id\":1,\"name\":\"postmanTeszt\",\"data\":\"wololo\"}]}"),
               out ids)[0]);
       }));
    }

    /// <summary>
    /// Switches this instance to demoUrl for all later calls, then saves the backup JSON to course
    /// 20 without compressing it.
    /// </summary>
    [NaughtyAttributes.Button]
    public void UploadTolltarto()
    {
        this.url = demoUrl;
        StartCoroutine(SaveUncompressedCourse(20, File.ReadAllText(@"E:\backup\tolltarto.json"), (courses) =>
        {
            Debug.Log("OK!");
        }));
    }

    /// <summary>
    /// Cuts everything up to the last backslash, then up to the last slash. For example,
    /// "a\b/c.txt" becomes "b/c.txt" and then "c.txt".
    /// </summary>
    string StripPath(string fullname)
    {
        string name = fullname;
        if (name.IndexOf('\\') != -1)
        {
            name = name.Remove(0, name.LastIndexOf('\\') + 1);
        }
        if (name.IndexOf('/') != -1)
        {
            name = name.Remove(0, name.LastIndexOf('/') + 1);
        }
        return name;
    }

    /// <summary>
    /// Temporarily sets a course id and token so the file-list request can run. On success it
    /// resets the id to 0 and the token to null. Errors are ignored.
    /// </summary>
    [NaughtyAttributes.Button]
    public void Teszt()
    {
        int CourseID = 115;
        selectedLevel.id = CourseID; // Necessary for token authentication

        currentToken = "TEST_TOKEN_PLACEHOLDER"; // Necessary for token authentication

        StartCoroutine(GetAllFilesForThisCourse((response) =>
        {
            selectedLevel.id = 0; // Necessary for token authentication
            currentToken = null; // Necessary for token authentication
        }, (error) =>
        {
        }));
    }
    

    /// <summary>
    /// Logs the result of parsing a local JSON file after wrapping its text under a "files" key.
    /// </summary>
    [NaughtyAttributes.Button]
    void FilesParse()
    {
        Debug.Log(JsonUtility.FromJson<WSFile[]>("{\"files\": " + File.ReadAllText(@"E:\files.json") + "}"));
    }
    #endregion
}
