// Stand-in for UnityEngine.Networking: UnityWebRequest done at once on send (HttpClient for http, a file read for file://).
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        // HttpClient's default proxy follows the http_proxy environment variable.
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>
        /// The request finishes inside this call and blocks for up to the 15-second timeout, unlike
        /// Unity, where SendWebRequest returns at once and the transfer runs in the background.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                byte[] data;
                var uri = new Uri(url);
                if (uri.IsFile) data = File.ReadAllBytes(uri.LocalPath);
                else
                {
                    using var res = client.Send(new HttpRequestMessage(HttpMethod.Get, uri));
                    responseCode = (long)res.StatusCode;
                    data = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (responseCode >= 400) { isHttpError = true; error = "HTTP/1.1 " + responseCode + " " + res.ReasonPhrase; }
                }
                if (uri.IsFile) responseCode = 200;
                downloadHandler?.Receive(data);
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                isNetworkError = true;
                error = e.InnerException?.Message ?? e.Message;
            }
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes) => data = bytes;
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }
        /// <summary>A Texture2D holding the bytes (size from a PNG header, else 1x1) when bytes arrived.</summary>
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            if (bytes == null || bytes.Length == 0) return;
            texture = new Texture2D(1, 1);
            texture.LoadImage(bytes);
        }
    }
}
