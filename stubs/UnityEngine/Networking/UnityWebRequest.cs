// Stand-in for the Unity engine: web requests, sent for real through one shared HttpClient; a local
// path or file:// address is read from disk, as the engine does.
// SendWebRequest gives an AsyncOperation that is done when the response has arrived, so a
// coroutine can yield on it; result, responseCode, error and the handlers are filled as the engine does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        CancellationTokenSource m_Cancel;
        Task m_Task;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone => m_Task != null && m_Task.IsCompleted;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE, null, null);

        public static UnityWebRequest Put(string uri, string bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData)));

        /// <summary>Sends the string url-encoded as a form body.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData))));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        /// <summary>Sends the form's data; the form's Content-Type becomes a request header.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            byte[] data = formData?.data;
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(data != null && data.Length > 0 ? data : null));
            if (formData != null)
                foreach (var h in formData.headers)
                    r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public void SetRequestHeader(string name, string value) => m_RequestHeaders[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Task != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            m_Cancel = new CancellationTokenSource();
            if (timeout > 0)
                m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            m_Task = Task.Run(Send);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Send()
        {
            byte[] body = null;
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
                byte[] upload = uploadHandler?.data;
                if (upload != null)
                {
                    msg.Content = new ByteArrayContent(upload);
                    if (!m_RequestHeaders.TryGetValue("Content-Type", out string type))
                        type = uploadHandler.contentType ?? "application/octet-stream";
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in m_RequestHeaders)
                    if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        msg.Headers.TryAddWithoutValidation(h.Key, h.Value);

                using HttpResponseMessage response = Uri.TryCreate(url, UriKind.Absolute, out Uri file) && file.IsFile
                    ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(await File.ReadAllBytesAsync(file.LocalPath, m_Cancel.Token)) }
                    : await s_Client.SendAsync(msg, m_Cancel.Token);
                body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                responseCode = (long)response.StatusCode;
                if (responseCode >= 400)
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                else
                {
                    result = Result.Success;
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = "Request timeout";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            if (downloadHandler != null)
                downloadHandler.data = body ?? new byte[0];
        }

        /// <summary>
        /// Empty here: a running request is not cancelled and its handlers are not disposed,
        /// whereas the engine's Dispose releases the request and, by default, its upload and
        /// download handlers.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Done when the request's response has arrived (checked from the main thread).</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest m_Request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) => m_Request = request;

        public override bool isDone
        {
            get
            {
                if (m_Request.isDone)
                    SetDone();
                return base.isDone;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(true), null);
    }
}
