using ApiServer;
using Browser.ApiMedium;
using Browser.OpenApi;
using Browser.Utils.SysCommon;
using System;
using System.IO;
using Xunit;

namespace Browser.Tests.ApiMedium
{
    /// <summary>
    /// The servers' stand-in, in-process on a free 127.0.0.1 port, with the clients pointed at it:
    /// the environment address for ApiForCall.InitUrl, Browser.ini [Api] for the enterprise APIs
    /// (restored afterwards) and OpenApiManager.OpenBaseUrl.
    /// </summary>
    public class ApiServerFixture : IDisposable
    {
        public StandInServer Server { get; }
        public string Url { get; }
        private readonly string ini = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini");
        private readonly string oldIni;

        public ApiServerFixture()
        {
            Server = new StandInServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")) { Log = null };
            var port = Loopback.FreePort();
            Server.Start(port);
            Url = "http://127.0.0.1:" + port;

            oldIni = File.Exists(ini) ? File.ReadAllText(ini) : null;
            ini.WriteValue("Api", "CyvovikApiUrl", Url);
            ini.WriteValue("Api", "JimengApiUrl", Url);
            OpenApiManager.OpenBaseUrl = Url;
            ApiForCall.InitUrl(Url, "1");
        }

        public void Dispose()
        {
            Server.Stop();
            if (oldIni == null)
            {
                File.Delete(ini);
            }
            else
            {
                File.WriteAllText(ini, oldIni);
            }
        }
    }

    [CollectionDefinition("ApiServer")]
    public class ApiServerCollection : ICollectionFixture<ApiServerFixture>
    {
    }
}
