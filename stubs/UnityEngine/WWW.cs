// Stand-in for the Unity engine: WWW, doing a real HTTP request on a background task.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        // Requests in flight: while there are any, a frame takes its real time (see Engine.Frame).
        internal static int pending;
        readonly object gate = new object();
        volatile bool done;
        string err;
        byte[] body = new byte[0];
        Texture2D tex;

        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            System.Threading.Interlocked.Increment(ref pending);
            Task.Run(() => Send(url, postData, headers));
        }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                    {
                        // Content headers must go on the body.
                        if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    var data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    lock (gate)
                    {
                        // Only the message headers are copied. HttpClient keeps content headers
                        // such as Content-Type on resp.Content.Headers, so they are missing here,
                        // whereas Unity's WWW lists them.
                        foreach (var h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        body = data;
                        if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                lock (gate) err = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            done = true;
            System.Threading.Interlocked.Decrement(ref pending);
        }

        public bool isDone { get { return done; } }
        // Null while in flight and on success.
        public string error { get { if (!done) return null; lock (gate) return err; } }
        /// <summary>
        /// Jumps from 0 to 1 when the request ends, unlike Unity, which reports partial download
        /// progress.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public byte[] bytes { get { if (!done) return new byte[0]; lock (gate) return body; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        // Art is not decoded: a blank placeholder once done.
        public Texture2D texture
        {
            get
            {
                if (!done) return null;
                if (tex == null) tex = new Texture2D(64, 64) { name = url };
                return tex;
            }
        }
        /// <summary>
        /// Does nothing, unlike Unity, where Dispose aborts a request in flight; here the task
        /// keeps running and still fills in this object.
        /// </summary>
        public void Dispose() { }
    }
}
