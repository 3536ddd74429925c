using ApiServer;
using Browser.Robot.BusinessModules;
using Browser.Services.Services;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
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
            Server.Start(Loopback.FreePort());
            FpdkgxService.FpdkgxBaseUrl = "http://127.0.0.1:" + Server.Port;
            CustomsDeclarationBusiness.ChinaPortBaseUrl = "http://127.0.0.1:" + Server.Port;

            var port = Loopback.FreePort();
            host = new Host("http://127.0.0.1", port, false);
            host.Start("启动Robot服务");
            Url = "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// POST (a JSON body) or GET to the Robot, the reply's JSON
        /// </summary>
        public JToken Call(string path, string body = null, string userAgent = null) => Send(Url + path, body, userAgent);

        public static JToken Send(string url, string body = null, string userAgent = null) =>
            JToken.Parse(Loopback.Send(body == null ? "GET" : "POST", url, body, "application/json", userAgent).Body);

        public void Dispose()
        {
            host.Stop();
            Server.Stop();
        }
    }
}
