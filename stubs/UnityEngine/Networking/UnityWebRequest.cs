// Stand-in for Unity's UnityWebRequest module: a request goes through HttpClient on a worker thread; the
// operation SendWebRequest returns is done once the answer is in, so a coroutine can yield on it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Each request goes through one HttpClient shared by all requests, on a worker task that
    /// SendWebRequest starts. The operation it returns reports isDone once that task ends, and
    /// responseCode, the body, error and the flags are set on the worker thread before then. A
    /// status outside 2xx sets isHttpError and an error line, while a thrown exception sets
    /// isNetworkError and its message. Headers the request refuses are put on the body's headers
    /// instead, replacing any already there.
    /// </summary>
    public class UnityWebRequest
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        private readonly string url;

        private readonly string method;

        private UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };
        }

        /// <summary>
        /// The text is sent form-encoded, as a web form field would be.
        /// </summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData))) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandler(), uploadHandler = upload };
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT") { downloadHandler = new DownloadHandler(), uploadHandler = new UploadHandlerRaw(bodyData) };
        }

        public static UnityWebRequest Delete(string uri)
        {
            return new UnityWebRequest(uri, "DELETE");
        }

        public void SetRequestHeader(string name, string value)
        {
            this.headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Each call starts another send, unlike Unity, which throws when a request is sent a
            // second time.
            return new UnityWebRequestAsyncOperation(Task.Run(this.Send));
        }

        private async Task Send()
        {
            using (var message = new HttpRequestMessage(new HttpMethod(this.method), this.url))
            {
                if (this.uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(this.uploadHandler.data);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", this.uploadHandler.contentType ?? "application/octet-stream");
                }

                foreach (KeyValuePair<string, string> header in this.headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                try
                {
                    using (HttpResponseMessage reply = await client.SendAsync(message))
                    {
                        this.responseCode = (long)reply.StatusCode;
                        byte[] data = await reply.Content.ReadAsByteArrayAsync();
                        if (this.downloadHandler != null)
                        {
                            this.downloadHandler.data = data;
                        }

                        this.isHttpError = !reply.IsSuccessStatusCode;
                        this.error = reply.IsSuccessStatusCode ? null : "HTTP/1.1 " + this.responseCode + " " + reply.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    this.isNetworkError = true;
                    this.error = e.Message;
                }
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task sending;

        internal UnityWebRequestAsyncOperation(Task sending)
        {
            this.sending = sending;
        }

        public override bool isDone
        {
            get { return this.sending.IsCompleted; }
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text
        {
            get { return this.data == null ? null : Encoding.UTF8.GetString(this.data); }
        }
    }

    public class UploadHandler
    {
        internal byte[] data;

        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
