// Stand-in for the BestHTTP asset: a real HTTP request (HttpClient) whose callback runs on the
// frame loop; form POST when fields are added; a failed request gives a null response. Not BestHTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Encoding.UTF8.GetString(Data); } }
        // Header names in lower case, each with the list of its values.
        public Dictionary<string, List<string>> Headers { get; internal set; }
    }

    public class HTTPRequest
    {
        /// <summary>
        /// Every request shares this client, which keeps no cookies and gives up after 30 seconds;
        /// BestHTTP itself sends stored cookies by default and waits 60 seconds.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            this.uri = uri; method = methodType; this.callback = callback;
        }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public HTTPRequest Send()
        {
            var req = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
            if (fields.Count > 0 || method == HTTPMethods.Post) req.Content = new FormUrlEncodedContent(fields);
            foreach (var h in headers)
                if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
            client.SendAsync(req).ContinueWith(t =>
            {
                HTTPResponse res = null;
                if (!t.IsFaulted && !t.IsCanceled)
                {
                    var r = t.Result;
                    res = new HTTPResponse
                    {
                        StatusCode = (int)r.StatusCode,
                        Data = r.Content.ReadAsByteArrayAsync().Result,
                        Headers = r.Headers.Concat(r.Content.Headers).GroupBy(h => h.Key.ToLowerInvariant())
                            .ToDictionary(g => g.Key, g => g.SelectMany(h => h.Value).ToList())
                    };
                }
                else Debug.Log("BestHTTP: request failed " + t.Exception?.GetBaseException().Message);
                Player.Post(() => callback(this, res));
            });
            return this;
        }
    }
}
