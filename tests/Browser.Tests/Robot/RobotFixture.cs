using ApiServer;
using Browser.Robot.BusinessModules;
using Browser.Services.Services;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Host = Browser.Utils.HttpHost.HttpServer;

namespace Browser.Tests.Robot
{
    /// <summary>
    /// The Robot's routes on Browser.Utils' HttpServer (a free 127.0.0.1 port; the controllers'
    /// assembly is referenced, so the module scan finds it), with the services pointed at the
    /// servers' stand-in on another free port.
    /// </summary>
    public class RobotFixture : IDisposable
    {
        public StandInServer Server { get; }
        public string Url { get; }
        private readonly Host host;

        public RobotFixture()
        {
            Server = new StandInServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")) { Log = null };
            Server.Start(FreePort());
            FpdkgxService.FpdkgxBaseUrl = "http://127.0.0.1:" + Server.Port;
            CustomsDeclarationBusiness.ChinaPortBaseUrl = "http://127.0.0.1:" + Server.Port;

            var port = FreePort();
            host = new Host("http://127.0.0.1", port, false);
            host.Start("启动Robot服务");
            Url = "http://127.0.0.1:" + port;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// POST (a JSON body) or GET to the Robot, the reply's JSON
        /// </summary>
        public JToken Call(string path, string body = null, string userAgent = null) => Send(Url + path, body, userAgent);

        public static JToken Send(string url, string body = null, string userAgent = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.KeepAlive = false;
            request.Timeout = 20000;
            if (userAgent != null)
            {
                request.UserAgent = userAgent;
            }
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return JToken.Parse(reader.ReadToEnd());
            }
        }

        public void Dispose()
        {
            host.Stop();
            Server.Stop();
        }
    }
}
