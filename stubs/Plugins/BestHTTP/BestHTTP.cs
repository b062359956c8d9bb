// Stand-in for the BestHTTP plug-in: an HTTPRequest is sent through HttpClient on a worker thread and, as
// the plug-in does, its progress and finish callbacks run on the main thread: they are queued and run at the
// end of the next frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Delete
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public sealed class HTTPRequest
    {
        private static readonly ConcurrentQueue<Action> mainThreadCalls = new ConcurrentQueue<Action>();

        private readonly HTTPMethods method;

        private readonly OnRequestFinishedDelegate callback;

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public OnDownloadProgressDelegate OnProgress;

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.Uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public Uri Uri { get; }

        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public byte[] RawData { get; set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        public void SetHeader(string name, string value)
        {
            this.headers[name] = value;
        }

        public HTTPRequest Send()
        {
            Runtime.FrameEnded -= RunMainThreadCalls;
            Runtime.FrameEnded += RunMainThreadCalls;
            this.State = HTTPRequestStates.Processing;
            Task.Run(this.Run);
            return this;
        }

        private async Task Run()
        {
            HTTPResponse response = null;
            try
            {
                using (var client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = this.ConnectTimeout }))
                using (var cancel = new CancellationTokenSource(this.Timeout))
                using (var message = new HttpRequestMessage(new HttpMethod(this.method.ToString().ToUpperInvariant()), this.Uri))
                {
                    message.Content = this.RawData == null ? null : new ByteArrayContent(this.RawData);
                    foreach (KeyValuePair<string, string> header in this.headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        {
                            // A content header such as Content-Type is lost when RawData is null,
                            // because there is then no content to carry it, while the plug-in
                            // sends every header that was set.
                            message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }

                    using (HttpResponseMessage reply = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    using (Stream body = await reply.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        long length = reply.Content.Headers.ContentLength ?? -1;
                        var data = new MemoryStream();
                        var buffer = new byte[81920];
                        for (int read; (read = await body.ReadAsync(buffer, cancel.Token)) > 0;)
                        {
                            data.Write(buffer, 0, read);
                            long downloaded = data.Length;
                            mainThreadCalls.Enqueue(() => this.OnProgress?.Invoke(this, downloaded, length));
                        }

                        response = new HTTPResponse((int)reply.StatusCode, data.ToArray());
                        this.State = HTTPRequestStates.Finished;
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                this.Exception = e;
                // Nothing here sets ConnectionTimedOut, which the plug-in reports for a connect
                // timeout, so a connect that runs out of time ends as TimedOut or Error instead.
                this.State = HTTPRequestStates.TimedOut;
            }
            catch (Exception e)
            {
                this.Exception = e;
                this.State = HTTPRequestStates.Error;
            }

            mainThreadCalls.Enqueue(() => this.callback?.Invoke(this, response));
        }

        private static void RunMainThreadCalls()
        {
            while (mainThreadCalls.TryDequeue(out Action call))
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, byte[] data)
        {
            this.StatusCode = statusCode;
            this.Data = data;
        }

        public int StatusCode { get; }

        public bool IsSuccess
        {
            get { return (this.StatusCode >= 200 && this.StatusCode < 300) || this.StatusCode == 304; }
        }

        public byte[] Data { get; }

        public string DataAsText
        {
            get { return Encoding.UTF8.GetString(this.Data); }
        }

        public Texture2D DataAsTexture2D
        {
            get
            {
                var texture = new Texture2D(0, 0);
                texture.LoadImage(this.Data);
                return texture;
            }
        }
    }
}
