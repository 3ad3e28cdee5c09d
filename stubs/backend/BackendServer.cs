// Stand-in for the training backend, the REST server that NetworkManager talks to (a game's server, not
// part of this repository and not rebuilt). It answers, on 127.0.0.1 only, the endpoints and methods the
// scripts call, in the shapes they send and read, and keeps what it is sent in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class BackendServer : IDisposable
    {
        class Course { public int id, type, owner; public string name, description, data = ""; public List<int> files = new List<int>(), users = new List<int>(); public string created, modified; }
        class StoredFile { public int id; public string fileName, savedName, created, modified; public bool global; public byte[] bytes; }

        readonly HttpListener listener = new HttpListener();
        readonly List<JObject> users = new List<JObject>();
        readonly Dictionary<int, string> passwords = new Dictionary<int, string>();
        readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
        readonly List<Course> courses = new List<Course>();
        readonly List<StoredFile> files = new List<StoredFile>();
        public readonly List<string> Statistics = new List<string>();
        public readonly List<Dictionary<string, string>> CourseStatuses = new List<Dictionary<string, string>>();
        public readonly Dictionary<int, byte[]> Screenshots = new Dictionary<int, byte[]>();
        int nextId = 1;

        /// <summary>Base address with a trailing slash, as NetworkManager.url expects.</summary>
        public string Url { get; }

        public BackendServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int AddUser(string email, string password, string name, string group, string qrcode = null)
        {
            lock (users)
            {
                int id = nextId++;
                users.Add(new JObject { ["id"] = id, ["email"] = email, ["name"] = name, ["qrcode"] = qrcode ?? "", ["group"] = new JObject { ["id"] = group == "admin" ? 1 : 2, ["name"] = group } });
                passwords[id] = password;
                return id;
            }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                int status = 200;
                object reply;
                try
                {
                    lock (users) reply = Handle(ctx.Request, ref status);
                }
                catch (Exception e)
                {
                    status = 400;
                    reply = new JObject { ["code"] = 400, ["message"] = e.Message };
                }
                byte[] body = reply as byte[] ?? Encoding.UTF8.GetBytes(reply is JToken t ? t.ToString(Formatting.None) : reply?.ToString() ?? "");
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        object Handle(HttpListenerRequest req, ref int status)
        {
            string path = req.Url.AbsolutePath.Trim('/');
            string[] p = path.Split('/');
            var form = ReadForm(req, out var upload);
            if (path == "users/login" || path == "users/login-with-qr")
            {
                var user = path == "users/login"
                    ? users.FirstOrDefault(u => (string)u["email"] == Get(form, "email") && passwords[(int)u["id"]] == Get(form, "password"))
                    : users.FirstOrDefault(u => (string)u["qrcode"] != "" && (string)u["qrcode"] == Get(form, "qrcode"));
                if (user == null)
                {
                    status = 401;
                    return new JObject { ["code"] = 401, ["message"] = "Wrong credentials" };
                }
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = (int)user["id"];
                return new JObject { ["accessToken"] = token, ["user"] = user };
            }
            if (p[0] == "uploads" || path == "files/get-by-filename")
            {
                string saved = p[0] == "uploads" ? Uri.UnescapeDataString(p.Last()) : req.QueryString["filename"];
                var f = files.FirstOrDefault(x => x.savedName == saved);
                if (f == null) status = 404;
                return f?.bytes ?? (object)"not found";
            }
            string auth = req.Headers["Authorization"] ?? "";
            if (!tokens.TryGetValue(auth.Replace("Bearer ", ""), out int me))
            {
                status = 401;
                return new JObject { ["code"] = 401, ["message"] = "Unauthorized" };
            }
            string now = DateTime.UtcNow.ToString("o");
            switch (req.HttpMethod + " " + (p.Length > 2 && p[0] != "users" ? p[0] + "/" + p[1] : path))
            {
                case "POST course/create-course":
                case "POST course/create-quality-course":
                case "POST course/create-digital-twin-course":
                    var c = new Course { id = nextId++, owner = me, name = Get(form, "name"), description = Get(form, "description"), created = now, modified = now,
                        type = path.EndsWith("quality-course") ? 1 : path.EndsWith("twin-course") ? 2 : 0 };
                    courses.Add(c);
                    return new JObject { ["course"] = CourseJson(c) };
                case "POST course/save-course":
                    var saved = FindCourse(int.Parse(Get(form, "courseId")));
                    saved.data = Get(form, "data");
                    saved.modified = now;
                    return new JObject { ["course"] = CourseJson(saved) };
                case "POST course/add-users-to-course":
                    FindCourse(int.Parse(Get(form, "courseId"))).users.AddRange(JArray.Parse(Get(form, "userIds")).Select(x => (int)x));
                    return new JObject { ["message"] = "ok" };
                case "GET course/all-by-user":
                    if (p.Length == 3) return CourseJson(FindCourse(int.Parse(p[2])));
                    return CourseList(me, 0);
                case "GET course/quality-all-by-user":
                    return CourseList(me, 1);
                case "GET course/digital-twin-all-by-user":
                    return CourseList(me, 2);
                case "DELETE course/delete-course-by-id":
                    courses.Remove(FindCourse(int.Parse(p[2])));
                    return new JObject { ["message"] = "ok" };
                case "PUT course/set-file-to-course":
                    var link = JObject.Parse(form["_body"]);
                    var target = FindCourse((int)link["courseId"]);
                    target.files.AddRange(link["fileIds"].Select(x => (int)x).Where(id => files.Any(f => f.id == id) && !target.files.Contains(id)));
                    return new JObject { ["message"] = "ok" };
                case "POST course/set-user-course-status":
                    CourseStatuses.Add(form);
                    return new JObject { ["message"] = "ok" };
                case "GET files":
                    return new JArray(files.Where(f => f.global).Select(FileJson));
                case "GET files/get-file-list-by-course-id":
                    var listed = FindCourse(int.Parse(p[2]));
                    return new JObject { ["files"] = new JArray(listed.files.Select(id => FileJson(files.First(f => f.id == id)))) };
                case "POST files/upload-file":
                    var file = new StoredFile { id = nextId++, fileName = upload.Item1, bytes = upload.Item2, global = Get(form, "isGlobal") == "true", created = now, modified = now };
                    file.savedName = file.id + "_" + file.fileName;
                    files.Add(file);
                    if (!file.global) FindCourse(int.Parse(p[2])).files.Add(file.id);
                    return FileJson(file);
                case "DELETE files/delete-file":
                    var named = FindCourse(int.Parse(Get(form, "courseId"))).files.Select(id => files.First(f => f.id == id)).First(f => f.fileName == Get(form, "fileName"));
                    return DeleteFile(named.id);
                case "DELETE files/delete-file-by-id":
                    return DeleteFile(int.Parse(p[2]));
                case "POST files/upload-image-to-ducument":
                    Screenshots[int.Parse(p[2])] = upload.Item2;
                    return new JObject { ["message"] = "ok" };
                case "POST statistics/create-tact-statistics":
                    Statistics.Add(form["_body"]);
                    return new JObject { ["message"] = "ok" };
                case "GET users/user-by-id":
                    return users.First(u => (int)u["id"] == int.Parse(req.QueryString["userId"]));
                case "GET users/get-all-without-admin":
                    return new JArray(users.Where(u => (string)u["group"]["name"] != "admin"));
                case "POST users/registration-from-cms":
                    int newId = AddUser(Get(form, "email"), Guid.NewGuid().ToString("N"), Get(form, "name"), Get(form, "groupId") == "1" ? "admin" : "user");
                    return users.First(u => (int)u["id"] == newId);
            }
            status = 404;
            return new JObject { ["code"] = 404, ["message"] = "No such endpoint: " + req.HttpMethod + " " + path };
        }

        object DeleteFile(int id)
        {
            files.RemoveAll(f => f.id == id);
            foreach (var c in courses) c.files.Remove(id);
            return new JObject { ["message"] = "ok" };
        }

        Course FindCourse(int id) => courses.FirstOrDefault(c => c.id == id) ?? throw new KeyNotFoundException("No course " + id);

        static string Get(Dictionary<string, string> form, string key) => form.TryGetValue(key, out var v) ? v : throw new ArgumentException("Missing field " + key);

        JObject CourseList(int me, int type) => new JObject
        {
            ["courses"] = new JArray(courses.Where(c => c.type == type && (c.owner == me || c.users.Contains(me))).Select(CourseJson))
        };

        JObject CourseJson(Course c) => new JObject
        {
            ["id"] = c.id, ["name"] = c.name, ["description"] = c.description, ["data"] = c.data, ["dataSize"] = c.data.Length,
            ["finishedStudentNumber"] = CourseStatuses.Count(s => s.TryGetValue("courseId", out var id) && id == c.id.ToString() && s.GetValueOrDefault("isFinished") == "True"),
            ["requiredStudentNumber"] = c.users.Count, ["isQuality"] = c.type == 1, ["type"] = c.type, ["created"] = c.created, ["modified"] = c.modified,
            ["files"] = new JArray(c.files.Select(id => FileJson(files.First(f => f.id == id))))
        };

        static JObject FileJson(StoredFile f) => new JObject
        {
            ["id"] = f.id, ["fileName"] = f.fileName, ["fileSavedName"] = f.savedName, ["fileSavedURL"] = "/uploads/" + Uri.EscapeDataString(f.savedName),
            ["global"] = f.global, ["connected"] = !f.global, ["created"] = f.created, ["modified"] = f.modified
        };

        /// <summary>Reads a urlencoded or multipart form; a JSON or other body is kept under "_body", an uploaded file in <paramref name="upload"/>.</summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest req, out Tuple<string, byte[]> upload)
        {
            var form = new Dictionary<string, string>();
            upload = null;
            byte[] body;
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = req.ContentType ?? "";
            string text = Encoding.UTF8.GetString(body);
            if (type.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
                var latin = Encoding.Latin1.GetString(body);
                foreach (var part in latin.Split(boundary).Skip(1))
                {
                    int split = part.IndexOf("\r\n\r\n");
                    if (split < 0) continue;
                    string head = part.Substring(0, split);
                    string value = part.Substring(split + 4);
                    value = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                    string name = Attr(head, "name");
                    string fileName = Attr(head, "filename");
                    if (fileName != null)
                        upload = Tuple.Create(Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(fileName)), Encoding.Latin1.GetBytes(value));
                    else
                        form[name] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
                }
            }
            else if (type.StartsWith("application/x-www-form-urlencoded"))
            {
                foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split('=', 2);
                    form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }
            }
            else
                form["_body"] = text;
            return form;
        }

        static string Attr(string head, string key)
        {
            int i = head.IndexOf(" " + key + "=\"");
            if (i < 0) i = head.IndexOf(";" + key + "=\"");
            if (i < 0) return null;
            i += key.Length + 3;
            return head.Substring(i, head.IndexOf('"', i) - i);
        }

        public void Dispose() => listener.Close();
    }
}
