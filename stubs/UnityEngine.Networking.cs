// Stand-in for Unity's web requests (UnityEngine.Networking): a real GET when sent, file:// read
// from disk and http(s) through HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        private static readonly HttpClient client = new HttpClient();

        public string url { get; }
        public int timeout { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; }

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, new DownloadHandler());
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Every call starts a new send here, while Unity throws when a request is sent a
            // second time.
            return new UnityWebRequestAsyncOperation(this, Send());
        }

        private async Task Send()
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    downloadHandler.data = await File.ReadAllBytesAsync(uri.LocalPath);
                }
                else
                {
                    using var cancel = new CancellationTokenSource();
                    if (timeout > 0)
                        cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                    using HttpResponseMessage response = await client.GetAsync(uri, cancel.Token);
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        return;
                    }
                }
                result = Result.Success;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
        }

        /// <summary>
        /// Dispose does nothing here, while Unity's releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal readonly Task sending;

        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest, Task sending)
        {
            this.webRequest = webRequest;
            this.sending = sending;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get { return data == null ? null : new Texture2D(data); } }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture());
        }
    }
}
