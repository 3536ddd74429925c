using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Browser.Tests
{
    /// <summary>
    /// Free 127.0.0.1 ports and a plain HTTP call, shared by the tests.
    /// </summary>
    public static class Loopback
    {
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Sends body (if any) and returns the answer, an error status's too.
        /// </summary>
        public static (int Status, WebHeaderCollection Headers, string Body) Send(string method, string url, string body = null, string contentType = "application/json;charset=UTF-8", string userAgent = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.KeepAlive = false;
            request.Timeout = 20000;
            if (userAgent != null)
            {
                request.UserAgent = userAgent;
            }
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType;
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return ((int)response.StatusCode, response.Headers, reader.ReadToEnd());
            }
        }
    }

    /// <summary>
    /// An HTTP server on a free 127.0.0.1 port that answers each request with respond(path and query, body),
    /// 404 when that is null, and records the requests.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly int Port = Loopback.FreePort();
        public readonly List<(string Path, string Body)> Requests = new List<(string, string)>();

        /// <summary>http://127.0.0.1:port/</summary>
        public string Url => $"http://127.0.0.1:{Port}/";

        public LoopbackServer(Func<string, string, string> respond)
            : this((path, body) => respond(path, body) is string text ? Encoding.UTF8.GetBytes(text) : null)
        {
        }

        public LoopbackServer(Func<string, string, byte[]> respond)
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    string path = ctx.Request.Url.PathAndQuery;
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (Requests) Requests.Add((path, body));
                    var reply = respond(path, body);
                    if (reply == null)
                        ctx.Response.StatusCode = 404;
                    else
                        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
            });
        }

        /// <summary>Waits up to ms for the first request.</summary>
        public bool WaitRequest(int ms) => SpinWait.SpinUntil(() => { lock (Requests) return Requests.Count > 0; }, ms);

        public void Dispose() => listener.Close();
    }
}
