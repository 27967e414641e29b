// Stand-in for BestHTTP, over System.Net.Http: GET and POST with form fields (sent as the body,
// whatever the method), connect and whole-request timeouts, streaming in fragments, and abort.
// Callbacks come on the main thread, in the frames, as the plug-in delivers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut,
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest request, int downloaded, int length);

    public class HTTPRequest
    {
        private readonly Uri mUri;
        private readonly HTTPMethods mMethod;
        private readonly CancellationTokenSource mAbort = new CancellationTokenSource();
        private readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

        public TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
        public TimeSpan Timeout = TimeSpan.FromSeconds(60);
        public bool DisableCache;
        public bool UseStreaming;
        public bool EnableTimoutForStreaming;
        public int StreamFragmentSize = 4096;
        public OnDownloadProgressDelegate OnProgress;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            mUri = uri;
            mMethod = method;
            Callback = callback;
        }

        public OnRequestFinishedDelegate Callback { get; set; }

        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        public void AddField(string name, string value)
        {
            mFields.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Task.Run(Run);
            return this;
        }

        /// <summary>
        /// Stops the transfer; the callback, if still set, then gets the Aborted state.
        /// </summary>
        public void Abort()
        {
            mAbort.Cancel();
        }

        private async Task Run()
        {
            HTTPResponse response = null;
            HTTPRequestStates state = HTTPRequestStates.Finished;
            using (CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(mAbort.Token))
            using (HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }))
            {
                client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                timeout.CancelAfter(Timeout);
                try
                {
                    HttpRequestMessage message = new HttpRequestMessage(mMethod == HTTPMethods.Get ? HttpMethod.Get : HttpMethod.Post, mUri);
                    if (mMethod == HTTPMethods.Post || mFields.Count > 0)
                    {
                        message.Content = new FormUrlEncodedContent(mFields);
                    }
                    if (DisableCache)
                    {
                        message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
                    }
                    using (HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token))
                    {
                        response = new HTTPResponse((int)answer.StatusCode);
                        if (UseStreaming && !EnableTimoutForStreaming)
                        {
                            timeout.CancelAfter(System.Threading.Timeout.InfiniteTimeSpan);
                        }
                        Stream body = await answer.Content.ReadAsStreamAsync(timeout.Token);
                        int length = (int)(answer.Content.Headers.ContentLength ?? -1);
                        await Read(body, response, length, timeout.Token);
                    }
                }
                catch (Exception e)
                {
                    response = null;
                    state = mAbort.IsCancellationRequested ? HTTPRequestStates.Aborted
                        : timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut
                        : IsConnectTimeout(e) ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
                    Exception = e;
                }
            }
            Deliver(state, response, true);
        }

        private async Task Read(Stream body, HTTPResponse response, int length, CancellationToken token)
        {
            MemoryStream all = new MemoryStream();
            byte[] fragment = new byte[UseStreaming ? StreamFragmentSize : 65536];
            int filled = 0;
            int downloaded = 0;
            while (true)
            {
                int read = await body.ReadAsync(fragment, filled, fragment.Length - filled, token);
                filled += read;
                downloaded += read;
                bool end = read == 0;
                if (!UseStreaming)
                {
                    all.Write(fragment, 0, filled);
                    filled = 0;
                }
                else if (filled == fragment.Length || end && filled > 0)
                {
                    response.AddFragment(fragment, filled);
                    filled = 0;
                    if (!end)
                    {
                        Deliver(HTTPRequestStates.Processing, response, false);
                    }
                }
                if (read > 0 && OnProgress != null)
                {
                    int done = downloaded;
                    Engine.Post(() => OnProgress(this, done, length));
                }
                if (end)
                {
                    response.Data = all.ToArray();
                    return;
                }
            }
        }

        private void Deliver(HTTPRequestStates state, HTTPResponse response, bool last)
        {
            Engine.Post(() =>
            {
                State = state;
                if (response != null)
                {
                    response.IsStreamingFinished = last;
                }
                if (Callback != null)
                {
                    Callback(this, response);
                }
            });
        }

        private static bool IsConnectTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is TimeoutException)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class HTTPResponse
    {
        private readonly List<byte[]> mFragments = new List<byte[]>();

        internal HTTPResponse(int statusCode)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; private set; }
        public byte[] Data { get; internal set; }
        public bool IsStreamingFinished { get; internal set; }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304; }
        }

        public string DataAsText
        {
            get { return Data == null ? null : System.Text.Encoding.UTF8.GetString(Data); }
        }

        internal void AddFragment(byte[] buffer, int count)
        {
            byte[] copy = new byte[count];
            Array.Copy(buffer, copy, count);
            lock (mFragments)
            {
                mFragments.Add(copy);
            }
        }

        /// <summary>
        /// The fragments that came since the last call.
        /// </summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (mFragments)
            {
                List<byte[]> fragments = new List<byte[]>(mFragments);
                mFragments.Clear();
                return fragments;
            }
        }
    }
}

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest,
    }
}
