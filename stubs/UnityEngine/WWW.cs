// Stand-in of the Unity engine: WWW, a real request. file:// URLs and bare paths read the file; http(s):// URLs go through HttpClient in the background. Plain replacement so the game's code runs here.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> request;
        Texture2D tex;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                request = Fetch(url);
            else
            {
                string path = url.StartsWith("jar:") ? url.Substring(4) : url;
                if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(new Uri(path).LocalPath);
                try { request = Task.FromResult(File.ReadAllBytes(path)); }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is UriFormatException || ex is ArgumentException)
                {
                    request = Task.FromException<byte[]>(new IOException("Cannot connect to destination host"));
                }
            }
        }

        static async Task<byte[]> Fetch(string url)
        {
            using (var response = await client.GetAsync(url).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                return body;
            }
        }

        public string url { get; }
        public bool isDone { get { return request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// In this stub, progress is 0 until the request completes and then 1. Unity's WWW reports
        /// fractional download progress in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (!request.IsCompleted || request.Status == TaskStatus.RanToCompletion) return null;
                var ex = request.Exception?.GetBaseException();
                return ex != null ? ex.Message : "Request cancelled";
            }
        }
        public byte[] bytes { get { return request.Status == TaskStatus.RanToCompletion ? request.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        // A texture of the image's size (PNG or JPEG header); its pixels are not decoded.
        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    var b = bytes;
                    int w = 8, h = 8;
                    ImageSize(b, ref w, ref h);
                    tex = new Texture2D(w, h);
                }
                return tex;
            }
        }

        internal static void ImageSize(byte[] b, ref int w, ref int h)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return;
            for (int i = 2; i + 8 < b.Length;)
            {
                if (b[i] != 0xFF) return;
                byte marker = b[i + 1];
                int len = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    h = (b[i + 5] << 8) | b[i + 6];
                    w = (b[i + 7] << 8) | b[i + 8];
                    return;
                }
                i += 2 + len;
            }
        }

        public void Dispose() { }
    }
}
