// Stand-in for BestHTTP's HTTPManager and HTTPUpdateDelegator (BestHTTP plugin): sends each request with HttpClient on a worker, queues the finished ones and calls their callbacks on the main thread in the next frame's Update. The setting GAME_SERVER (a base address) sends every request there instead, path and query kept. With UseAlternateSSLDefaultValue and a DefaultCertificateVerifyer, that verifier alone judges each TLS server chain, for the host the code named.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Tls;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly ConcurrentQueue<HTTPRequest> s_Finished = new ConcurrentQueue<HTTPRequest>();
        private static readonly Dictionary<string, HttpClient> s_Clients = new Dictionary<string, HttpClient>();
        private static readonly HttpRequestOptionsKey<TimeSpan> s_ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("BestHTTP.ConnectTimeout");
        private static readonly object s_Lock = new object();
        private static HTTPUpdateDelegator s_Delegator;

        public static ICertificateVerifyer DefaultCertificateVerifyer { get; set; }

        /// <summary>
        /// In this stub, Setup only logs this flag, and each client's SocketsHttpHandler keeps and
        /// sends cookies whatever its value. In BestHTTP, true stops cookies and the cache from
        /// being read or written.
        /// </summary>
        public static bool EnablePrivateBrowsing { get; set; }

        public static bool UseAlternateSSLDefaultValue { get; set; }

        public static void Setup()
        {
            CheckDelegator();
            Debug.Log("[BestHTTP] Setup: private browsing " + EnablePrivateBrowsing + ", alternate SSL " + UseAlternateSSLDefaultValue + ", verifier " + (DefaultCertificateVerifyer == null ? "none" : DefaultCertificateVerifyer.GetType().Name));
        }

        internal static HTTPRequest SendRequest(HTTPRequest request)
        {
            CheckDelegator();
            request.State = HTTPRequestStates.Queued;
            Task.Run(() => Process(request));
            return request;
        }

        // The delegator is a hidden scene object; it is made again after the scene is reset. It is made
        // only on the thread that runs the frames: no other thread may touch the scene.
        private static void CheckDelegator()
        {
            lock (s_Lock)
            {
                if (s_Delegator != null || Environment.CurrentManagedThreadId != EngineLoop.MainThread)
                {
                    return;
                }
                GameObject go = new GameObject("HTTP Update Delegator");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Delegator = go.AddComponent<HTTPUpdateDelegator>();
            }
        }

        internal static void OnUpdate()
        {
            HTTPRequest request;
            while (s_Finished.TryDequeue(out request))
            {
                if (request.Callback == null)
                {
                    continue;
                }
                try
                {
                    request.Callback(request, request.Response);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static Uri Redirected(Uri uri)
        {
            // Reading GAME_SERVER belongs to this stub alone. BestHTTP sends each request to the
            // address in its Uri, so with the setting left empty the two behave alike here.
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                return uri;
            }
            Uri serverUri = new Uri(server);
            UriBuilder builder = new UriBuilder(uri);
            builder.Scheme = serverUri.Scheme;
            builder.Host = serverUri.Host;
            builder.Port = serverUri.Port;
            return builder.Uri;
        }

        private static async Task Process(HTTPRequest request)
        {
            request.State = HTTPRequestStates.Processing;
            Uri target = Redirected(request.Uri);
            using (CancellationTokenSource timeout = new CancellationTokenSource(request.Timeout))
            {
                try
                {
                    using (HttpRequestMessage message = BuildMessage(request, target))
                    using (HttpResponseMessage response = await ClientFor(request.Uri, target).SendAsync(message, timeout.Token))
                    {
                        byte[] data = await response.Content.ReadAsByteArrayAsync(timeout.Token);
                        request.Response = new HTTPResponse((int)response.StatusCode, response.ReasonPhrase, data);
                        request.State = HTTPRequestStates.Finished;
                    }
                }
                catch (HttpRequestException e) when (e.InnerException is TimeoutException)
                {
                    request.State = HTTPRequestStates.ConnectionTimedOut;
                }
                catch (OperationCanceledException) when (timeout.IsCancellationRequested)
                {
                    request.State = HTTPRequestStates.TimedOut;
                }
                catch (Exception e)
                {
                    request.Exception = e;
                    request.State = HTTPRequestStates.Error;
                }
            }
            s_Finished.Enqueue(request);
        }

        private static HttpRequestMessage BuildMessage(HTTPRequest request, Uri target)
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(request.MethodType.ToString().ToUpperInvariant()), target);
            message.Options.Set(s_ConnectTimeoutKey, request.ConnectTimeout);
            if (request.m_Form != null)
            {
                message.Content = new FormUrlEncodedContent(request.m_Form.m_Fields);
            }
            else if (request.RawData != null)
            {
                message.Content = new ByteArrayContent(request.RawData);
            }
            foreach (KeyValuePair<string, string> header in request.m_Headers)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value) || message.Content == null)
                {
                    continue;
                }
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    message.Content.Headers.Remove(header.Key);
                }
                message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }

        // One client per host the code named and address reached, so each TLS connection is judged for
        // the host the code named.
        private static HttpClient ClientFor(Uri named, Uri target)
        {
            string key = named.GetLeftPart(UriPartial.Authority) + " " + target.GetLeftPart(UriPartial.Authority);
            lock (s_Lock)
            {
                HttpClient client;
                if (!s_Clients.TryGetValue(key, out client))
                {
                    Uri serverUri = new Uri(named.GetLeftPart(UriPartial.Authority));
                    SocketsHttpHandler handler = new SocketsHttpHandler();
                    handler.AutomaticDecompression = DecompressionMethods.All;
                    handler.ConnectCallback = Connect;
                    handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => IsServerTrusted(serverUri, certificate, chain, errors);
                    client = new HttpClient(handler);
                    client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                    s_Clients[key] = client;
                }
                return client;
            }
        }

        private static async ValueTask<System.IO.Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
        {
            TimeSpan limit;
            if (!context.InitialRequestMessage.Options.TryGetValue(s_ConnectTimeoutKey, out limit))
            {
                limit = TimeSpan.FromSeconds(20);
            }
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            socket.NoDelay = true;
            using (CancellationTokenSource connect = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                connect.CancelAfter(limit);
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, connect.Token);
                    return new NetworkStream(socket, true);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new TimeoutException("Connecting to " + context.DnsEndPoint + " timed out");
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
        }

        private static bool IsServerTrusted(Uri serverUri, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            ICertificateVerifyer verifyer = DefaultCertificateVerifyer;
            if (!UseAlternateSSLDefaultValue || verifyer == null)
            {
                return errors == SslPolicyErrors.None;
            }
            if (certificate == null)
            {
                return false;
            }
            // The chain as the server sent it, leaf first.
            byte[] leaf = certificate.GetRawCertData();
            List<byte[]> sent = new List<byte[]> { leaf };
            if (chain != null)
            {
                foreach (X509Certificate2 other in chain.ChainPolicy.ExtraStore)
                {
                    if (!other.RawData.AsSpan().SequenceEqual(leaf))
                    {
                        sent.Add(other.RawData);
                    }
                }
                if (sent.Count == 1)
                {
                    for (int i = 1; i < chain.ChainElements.Count; i++)
                    {
                        sent.Add(chain.ChainElements[i].Certificate.RawData);
                    }
                }
            }
            try
            {
                X509CertificateStructure[] certs = new X509CertificateStructure[sent.Count];
                for (int i = 0; i < sent.Count; i++)
                {
                    certs[i] = X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(sent[i]));
                }
                bool valid = verifyer.IsValid(serverUri, certs);
                if (!valid)
                {
                    Debug.LogWarning("[BestHTTP] The certificate chain of " + serverUri.Host + " was refused");
                }
                return valid;
            }
            catch (Exception e)
            {
                Debug.LogWarning("[BestHTTP] Certificate check failed for " + serverUri.Host + ": " + e.Message);
                return false;
            }
        }
    }

    internal sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
