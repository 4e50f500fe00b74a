// Stand-in for Unity: WWW and WWWForm, doing real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
        public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
        public void AddBinaryData(string name, byte[] data) { files.Add((name, data, "file.dat", "application/octet-stream")); }
        public void AddBinaryData(string name, byte[] data, string fileName, string mime = "application/octet-stream") { files.Add((name, data, fileName, mime)); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")))); } }
        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var m = new MultipartFormDataContent();
            foreach (var f in fields) m.Add(new StringContent(f.Value ?? ""), f.Key);
            foreach (var f in files) m.Add(new ByteArrayContent(f.data), f.name, f.file);
            return m;
        }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] body = new byte[0];
        public string url { get; private set; }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, (HttpContent)null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.Content(), null) { }
        public WWW(string url, byte[] postData) : this(url, postData == null ? null : new ByteArrayContent(postData), null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData == null ? null : new ByteArrayContent(postData), headers) { }
        WWW(string url, HttpContent content, Dictionary<string, string> headers)
        {
            this.url = url;
            var req = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && content != null) content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            task = Send(req);
            lock (inFlight) inFlight.Add(task);
        }
        static readonly List<Task> inFlight = new List<Task>();
        /// <summary>The driver waits for the requests in flight at the start of a frame: the network answers within a frame.</summary>
        internal static void WaitInFlight()
        {
            Task[] tasks;
            lock (inFlight) { tasks = inFlight.ToArray(); inFlight.Clear(); }
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(35));
        }
        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    responseHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
        }
        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get { return isDone ? body : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(body) : ""; } }
        public string data { get { return text; } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (isDone) t.LoadImage(body); return t; } }
        public AudioClip GetAudioClip(bool threeD) { return new AudioClip(); }
        public AssetBundle assetBundle { get { return null; } }
        public void LoadImageIntoTexture(Texture2D t) { t.LoadImage(bytes); }
        public void Dispose() { }
        // As Unity escapes: '+' for a space, lowercase hex for the rest.
        public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return System.Web.HttpUtility.UrlDecode(s); }
    }
}
