// Stand-in for the engine's WWW request: file:// URLs are read from disk, http(s):// requests are
// sent through HttpClient (POST when there is post data); anything else (jar: inside an APK) fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Unlike Unity's WWW, which updates on the main thread, an http request here can finish on
        /// another thread, so _done is volatile and written last: once isDone reads true, bytes and
        /// error are already set.
        /// </summary>
        volatile bool _done;

        public readonly string url;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public bool isDone { get { return _done; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get { return new Texture2D(0, 0) { name = Path.GetFileName(url), data = bytes }; }
        }

        public AssetBundle assetBundle
        {
            get { return bytes == null ? null : new AssetBundle { name = Path.GetFileName(url), data = bytes }; }
        }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                try { bytes = File.ReadAllBytes(url.Substring("file://".Length)); }
                catch (Exception e) { error = e.Message; }
                _done = true;
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Send(postData, headers);
            }
            else
            {
                error = "Unsupported URL: " + url;
                _done = true;
            }
        }

        async void Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var response = await _client.SendAsync(request);
                bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            _done = true;
        }
    }
}
