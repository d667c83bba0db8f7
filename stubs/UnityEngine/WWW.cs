// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm over real HTTP (HttpClient).
// The request runs in the background; its result reaches the script on the frame loop. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add((fieldName, contents ?? new byte[0], fileName, mimeType));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var multi = new MultipartFormDataContent();
            foreach (var f in fields) multi.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files)
            {
                var part = new ByteArrayContent(f.data);
                part.Headers.TryAddWithoutValidation("Content-Type", f.mime);
                multi.Add(part, f.name, f.file);
            }
            return multi;
        }
    }

    public class WWW : IDisposable
    {
        internal static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Unity's WWW reports download progress in steps between 0 and 1; this stub gives only 0
        /// until the result is posted, then 1.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        Texture2D tex;
        public Texture2D texture
        {
            get
            {
                // The texture is decoded once and then cached. Unity's WWW makes a new Texture2D
                // on each read of this property.
                if (tex == null) { tex = new Texture2D(8, 8); tex.LoadImage(bytes); }
                return tex;
            }
        }

        public WWW(string url) : this(url, (HttpContent)null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.Content(), null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, new ByteArrayContent(postData ?? new byte[0]), headers) { }

        WWW(string url, HttpContent content, Dictionary<string, string> headers)
        {
            this.url = url;
            var req = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && content != null)
                    { content.Headers.Remove(h.Key); content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
            client.SendAsync(req).ContinueWith(t =>
            {
                string err = null; byte[] body = new byte[0]; var hdr = new Dictionary<string, string>();
                if (t.IsFaulted || t.IsCanceled) err = t.Exception?.GetBaseException().Message ?? "Request timeout";
                else
                {
                    var res = t.Result;
                    body = res.Content.ReadAsByteArrayAsync().Result;
                    foreach (var h in res.Headers.Concat(res.Content.Headers)) hdr[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    hdr["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
                    if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
                Player.Post(() => { bytes = body; responseHeaders = hdr; error = err; isDone = true; });
            });
        }

        /// <summary>
        /// This is empty here. Unity's Dispose aborts a download still in progress, but in this
        /// stub the request still runs and posts its result.
        /// </summary>
        public void Dispose() { }
    }
}
