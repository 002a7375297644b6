// Stand-in for the game's own server (its service hosts, reached through GAME_SERVER): a minimal HTTP/1.1 server on 127.0.0.1 that keeps what it is sent in memory and answers by route; each part of the service adds its routes in its own file (GameServer.Config.cs: app config, experiments, version check, push token, analytics log; GameServer.Adda.cs: the Adda API and device identity).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

public sealed partial class GameServer
{
    public sealed class Request
    {
        public string Method;
        public string Path;
        public string Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string BodyText
        {
            get { return Encoding.UTF8.GetString(Body); }
        }

        // The body read as a url-encoded form.
        public Dictionary<string, string> Form
        {
            get
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (string pair in BodyText.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string name = eq < 0 ? pair : pair.Substring(0, eq);
                    string value = eq < 0 ? "" : pair.Substring(eq + 1);
                    fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
                }
                return fields;
            }
        }

        // The body read as JSON, in the shapes BestHTTP.JSON gives.
        public object Json
        {
            get { return BestHTTP.JSON.Json.Decode(BodyText); }
        }
    }

    public sealed class Response
    {
        public int StatusCode = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];

        public static Response Json(object value, int statusCode = 200)
        {
            Response r = new Response();
            r.StatusCode = statusCode;
            r.Body = Encoding.UTF8.GetBytes(BestHTTP.JSON.Json.Encode(value));
            return r;
        }
    }

    private readonly TcpListener m_Listener;
    private readonly X509Certificate2 m_Certificate;
    private readonly Dictionary<string, Func<Request, Response>> m_Routes = new Dictionary<string, Func<Request, Response>>();
    private readonly List<Request> m_Received = new List<Request>();
    private volatile bool m_Stopped;

    public static GameServer Current { get; private set; }

    // Starts a server on a free port of 127.0.0.1 and returns its base address, e.g. "http://127.0.0.1:40123".
    public static string Start()
    {
        return Start(null);
    }

    // With a certificate the server speaks TLS ("https://...") and presents that certificate.
    public static string Start(X509Certificate2 certificate)
    {
        Current = new GameServer(certificate);
        return Current.BaseAddress;
    }

    private GameServer(X509Certificate2 certificate)
    {
        m_Certificate = certificate;
        AddConfigRoutes();
        AddAddaRoutes();
        AddChallengeRoutes();
        m_Listener = new TcpListener(IPAddress.Loopback, 0);
        m_Listener.Start();
        int port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
        BaseAddress = (certificate == null ? "http" : "https") + "://127.0.0.1:" + port;
        Task.Run(AcceptLoop);
    }

    public string BaseAddress { get; private set; }

    // Every request received so far, oldest first.
    public List<Request> Received
    {
        get
        {
            lock (m_Received)
            {
                return new List<Request>(m_Received);
            }
        }
    }

    public void Route(string method, string path, Func<Request, Response> handler)
    {
        lock (m_Routes)
        {
            m_Routes[method.ToUpperInvariant() + " " + path] = handler;
        }
    }

    public void Stop()
    {
        m_Stopped = true;
        m_Listener.Stop();
    }

    private async Task AcceptLoop()
    {
        while (!m_Stopped)
        {
            TcpClient client;
            try
            {
                client = await m_Listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    // One request per connection, answered with "Connection: close".
    private async Task Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                if (m_Certificate != null)
                {
                    SslStream ssl = new SslStream(stream, false);
                    await ssl.AuthenticateAsServerAsync(m_Certificate);
                    stream = ssl;
                }
                Request request = await ReadRequest(stream);
                if (request == null)
                {
                    return;
                }
                lock (m_Received)
                {
                    m_Received.Add(request);
                }
                Response response = Answer(request);
                await WriteResponse(stream, response);
            }
            catch (Exception)
            {
                // A client that goes away or refuses the certificate ends only its own connection.
            }
        }
    }

    private Response Answer(Request request)
    {
        Func<Request, Response> handler;
        lock (m_Routes)
        {
            m_Routes.TryGetValue(request.Method + " " + request.Path, out handler);
        }
        if (handler == null)
        {
            return Response.Json(new Dictionary<string, object> { { "error", "not found" } }, 404);
        }
        try
        {
            return handler(request);
        }
        catch (Exception e)
        {
            return Response.Json(new Dictionary<string, object> { { "error", e.Message } }, 400);
        }
    }

    private static async Task<Request> ReadRequest(Stream stream)
    {
        MemoryStream head = new MemoryStream();
        byte[] buffer = new byte[8192];
        int headEnd = -1;
        while (headEnd < 0)
        {
            int n = await stream.ReadAsync(buffer, 0, buffer.Length);
            if (n == 0)
            {
                return null;
            }
            head.Write(buffer, 0, n);
            headEnd = IndexOfHeadEnd(head.GetBuffer(), (int)head.Length);
        }
        byte[] all = head.ToArray();
        string[] lines = Encoding.ASCII.GetString(all, 0, headEnd).Split("\r\n");
        string[] requestLine = lines[0].Split(' ');
        Request request = new Request();
        request.Method = requestLine[0].ToUpperInvariant();
        string target = requestLine.Length > 1 ? requestLine[1] : "/";
        int q = target.IndexOf('?');
        request.Path = q < 0 ? target : target.Substring(0, q);
        request.Query = q < 0 ? "" : target.Substring(q + 1);
        for (int i = 1; i < lines.Length; i++)
        {
            int colon = lines[i].IndexOf(':');
            if (colon > 0)
            {
                request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
            }
        }
        string lengthText;
        int length = request.Headers.TryGetValue("Content-Length", out lengthText) ? int.Parse(lengthText) : 0;
        MemoryStream body = new MemoryStream();
        body.Write(all, headEnd + 4, all.Length - headEnd - 4);
        while (body.Length < length)
        {
            int n = await stream.ReadAsync(buffer, 0, buffer.Length);
            if (n == 0)
            {
                break;
            }
            body.Write(buffer, 0, n);
        }
        request.Body = body.ToArray();
        return request;
    }

    private static int IndexOfHeadEnd(byte[] data, int count)
    {
        for (int i = 0; i + 3 < count; i++)
        {
            if (data[i] == '\r' && data[i + 1] == '\n' && data[i + 2] == '\r' && data[i + 3] == '\n')
            {
                return i;
            }
        }
        return -1;
    }

    private static async Task WriteResponse(Stream stream, Response response)
    {
        string reason = response.StatusCode == 200 ? "OK" : response.StatusCode == 404 ? "Not Found" : "Error";
        string head = "HTTP/1.1 " + response.StatusCode + " " + reason + "\r\n"
            + "Content-Type: " + response.ContentType + "\r\n"
            + "Content-Length: " + response.Body.Length + "\r\n"
            + "Date: " + DateTime.UtcNow.ToString("r") + "\r\n"
            + "Connection: close\r\n\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        await stream.WriteAsync(headBytes, 0, headBytes.Length);
        await stream.WriteAsync(response.Body, 0, response.Body.Length);
        await stream.FlushAsync();
    }
}
