// Stand-in of Unity's networking: UnityWebRequest and its handlers. Real http(s):// requests through
// HttpClient and file:// reads, run off the main thread; the operation's isDone turns true on the first
// frame that sees the answer, which is then copied onto the request. Plain replacement so the game's code runs here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        // The data is sent url-escaped as a form body.
        public static UnityWebRequest Post(string uri, string postData)
        {
            return PostForm(uri, Uri.EscapeDataString(postData ?? string.Empty));
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return PostForm(uri, string.Join("&", formFields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? string.Empty))));
        }

        static UnityWebRequest PostForm(string uri, string body)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = upload };
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        /// <summary>
        /// Sending a request again here starts a second transfer and replaces the earlier
        /// operation. Unity instead throws InvalidOperationException for a request that was already
        /// sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var headers = new Dictionary<string, string>(m_Headers);
            string u = url, m = method;
            var body = uploadHandler != null ? uploadHandler.data : null;
            var type = uploadHandler != null ? uploadHandler.contentType : null;
            m_Operation = new UnityWebRequestAsyncOperation(this, Task.Run(() => Run(u, m, headers, body, type)));
            return m_Operation;
        }

        internal sealed class Answer
        {
            internal long code;
            internal byte[] data;
            internal string error;
            internal bool networkError;
        }

        static async Task<Answer> Run(string url, string method, Dictionary<string, string> headers, byte[] body, string contentType)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) return new Answer { code = 200, data = await File.ReadAllBytesAsync(uri.LocalPath) };
                var request = new HttpRequestMessage(new HttpMethod(method), uri);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    if (contentType != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
                foreach (var h in headers)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var response = await s_Http.SendAsync(request))
                {
                    var answer = new Answer { code = (long)response.StatusCode, data = await response.Content.ReadAsByteArrayAsync() };
                    if (answer.code >= 400) answer.error = "HTTP/1.1 " + answer.code + " " + response.ReasonPhrase;
                    return answer;
                }
            }
            catch (Exception e)
            {
                return new Answer { error = e.Message, networkError = true };
            }
        }

        internal void Finish(Answer answer)
        {
            responseCode = answer.code;
            error = answer.error;
            isNetworkError = answer.networkError;
            isHttpError = !answer.networkError && answer.code >= 400;
            if (downloadHandler != null) downloadHandler.data = answer.data;
        }

        /// <summary>
        /// Only the handlers' empty Dispose methods run here, so a transfer still in flight carries
        /// on in the background. Unity aborts it.
        /// </summary>
        public void Dispose()
        {
            if (downloadHandler != null) downloadHandler.Dispose();
            if (uploadHandler != null) uploadHandler.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest m_Request;
        readonly Task<UnityWebRequest.Answer> m_Task;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request, Task<UnityWebRequest.Answer> task)
        {
            m_Request = request;
            m_Task = task;
        }

        public override bool isDone
        {
            get
            {
                // The answer is copied onto the request only when isDone is read, whether from
                // this operation or from the request. Until something polls it, responseCode,
                // error and the download data stay unset even after the transfer has ended. Unity
                // fills them in as soon as the request finishes.
                if (!base.isDone && m_Task.IsCompleted)
                {
                    m_Request.Finish(m_Task.Result);
                    Complete();
                }
                return base.isDone;
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }

        public string text { get { return data == null ? string.Empty : Encoding.UTF8.GetString(data); } }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
