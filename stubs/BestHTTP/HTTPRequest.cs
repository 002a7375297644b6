// Stand-in for BestHTTP's HTTPRequest, HTTPMethods, HTTPRequestStates and OnRequestFinishedDelegate (BestHTTP plugin): sends for real with HttpClient; the callback comes on the main thread in a frame.
using System;
using System.Collections.Generic;
using BestHTTP.Forms;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods : byte
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch,
        Merge,
        Options
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        /// <summary>
        /// Nothing in this stub sets Aborted, while BestHTTP's HTTPRequest has an Abort method that
        /// does.
        /// </summary>
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public class HTTPRequest
    {
        internal readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        internal HTTPFormBase m_Form;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            Timeout = TimeSpan.FromSeconds(60);
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }

        public HTTPMethods MethodType { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        public byte[] RawData { get; set; }

        public TimeSpan ConnectTimeout { get; set; }

        public TimeSpan Timeout { get; set; }

        public HTTPRequestStates State { get; internal set; }

        public Exception Exception { get; internal set; }

        public HTTPResponse Response { get; internal set; }

        public void AddHeader(string name, string value)
        {
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetHeader(string name, string value)
        {
            m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetForm(HTTPFormBase form)
        {
            m_Form = form;
        }

        public HTTPRequest Send()
        {
            return HTTPManager.SendRequest(this);
        }
    }
}
