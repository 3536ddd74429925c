using System;
using System.IO;
using System.Linq;
using Browser.Tests.BrowserUtils;
using Microsoft.Win32;
using SwEnvTestTool.Helpers;
using SwEnvTestTool.Models;
using Xunit;

namespace Browser.Tests.SwEnvTestTool
{
    /// <summary>
    /// The checks of the environment tool (EnvTestHelper) that need no window and no Windows-only API.
    /// The tool works from its current folder, &lt;main&gt;\SwTool, so each test runs in a temporary
    /// install folder's SwTool; the hosts it calls are a loopback listener that Browser.ini points at.
    /// (SetEnvIE and RepairFileIntegrity first call MainWindow.WriteServerLogTask, a WPF type, so they
    /// are not run here.)
    /// </summary>
    [Collection("ProcessWideState")]
    public class EnvTestHelperTests : IDisposable
    {
        const string IeSettings = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings";
        const string IeNewWindows = @"SOFTWARE\Microsoft\Internet Explorer\New Windows";
        static readonly string[] IeKeys =
        {
            "SOFTWARE", @"SOFTWARE\Microsoft", @"SOFTWARE\Microsoft\Windows", @"SOFTWARE\Microsoft\Windows\CurrentVersion",
            IeSettings, @"SOFTWARE\Microsoft\Internet Explorer", IeNewWindows
        };

        static readonly string[] FileList = (string[])FileFullNameCollection.FileFullNameArray.Clone();

        readonly string root = Path.Combine(Path.GetTempPath(), "swenv" + Guid.NewGuid().ToString("N"));
        readonly string main;
        readonly string oldCwd = Environment.CurrentDirectory;
        // Mono keeps the registry under ~/.mono/registry: the keys a test creates are deleted after it.
        readonly string[] newKeys = IeKeys.Where(k => Registry.CurrentUser.OpenSubKey(k) == null).ToArray();
        LoopbackServer server;

        public EnvTestHelperTests()
        {
            main = Path.Combine(root, "main");
            Directory.CreateDirectory(Path.Combine(main, "SwTool"));
            Environment.CurrentDirectory = Path.Combine(main, "SwTool");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldCwd;
            FileFullNameCollection.FileFullNameArray = (string[])FileList.Clone();
            server?.Dispose();
            foreach (var key in newKeys)
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
            Directory.Delete(root, true);
        }

        /// <summary>Serves respond(path and query) (404 when null) on a free loopback port; returns its base URL.</summary>
        string Serve(Func<string, string> respond)
        {
            server = new LoopbackServer((path, _) => respond(path));
            return server.Url;
        }

        void Write(string relative, string text)
        {
            var file = Path.Combine(main, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        [Fact]
        public void IsConnectWebAddress_TrueOnlyForAnOkAnswer()
        {
            var url = Serve(path => path == "/ok" ? "ok" : null);

            Assert.True(EnvTestHelper.IsConnectWebAddress(url + "ok"));
            Assert.False(EnvTestHelper.IsConnectWebAddress(url + "missing"));
            Assert.False(EnvTestHelper.IsConnectWebAddress($"http://127.0.0.1:{Loopback.FreePort()}/"));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("Browser.Robot.exe", false)]
        [InlineData("Update/Browser.Update.exe", false)]
        [InlineData("ceflib/CefSharp.Core.dll", false)]
        [InlineData("taxlib/rule.dll", false)]
        public void CheckFileIntegrity_NeedsEveryListedFileAndTaxlib(string missing, bool expected)
        {
            foreach (var file in FileList)
            {
                Write(file, "x");
            }
            Write("taxlib/rule.dll", "x");
            Write("user.txt", "not listed");
            File.Delete(Path.Combine(main, missing ?? "user.txt"));

            Assert.Equal(expected, EnvTestHelper.CheckFileIntegrity());
        }

        [Theory]
        [InlineData("1.2.4", "", "/download/BrowserUpgrade.json", true)]
        [InlineData("1.2.3", "", "/download/BrowserUpgrade.json", false)]
        [InlineData("1.2.10", "", "/download/BrowserUpgrade.json", true)]
        [InlineData("1.2.4", "TEST", "/download/BrowserUpgrade_TEST.json", true)]
        [InlineData(null, "", "/download/BrowserUpgrade.json", false)]
        public void CheckFilesNeedUpdate_ComparesMarketVersionWithTheInstalledPrograms(string serverVersion, string env, string expectedRequest, bool expected)
        {
            foreach (var exe in new[] { "Browser.TaxBrowser.exe", "Browser.Robot.exe" })
            {
                TestCompiler.Compile("[assembly: System.Reflection.AssemblyVersion(\"1.2.3\")] class P { static void Main() { } }", Path.Combine(main, exe), true);
            }
            var url = Serve(path => serverVersion == null ? null : "{\"IncrementVersion\":\"" + serverVersion + "\",\"Version\":\"1.0.0\"}");
            Write("Browser.ini", "[Base]\r\nMarketUrl=" + url + "download/\r\n");
            Write("UpgradeFlag.ini", "BrowserUpgrade\r\n");
            if (env != "")
            {
                Write("RunEnvironment.ini", env);
            }

            Assert.Equal(expected, EnvTestHelper.CheckFilesNeedUpdate());
            Assert.Equal(new[] { expectedRequest }, server.Requests.Select(r => r.Path));
        }

        [Fact]
        public void CheckFilesNeedUpdate_EqualVersionAsTheLastKeyNeedsNoUpdate()
        {
            var json = "{\r\n  \"Version\": \"1.0.0\",\r\n  \"IncrementVersion\": \"1.2.3\"\r\n}\r\n";
            foreach (var exe in new[] { "Browser.TaxBrowser.exe", "Browser.Robot.exe" })
            {
                TestCompiler.Compile("[assembly: System.Reflection.AssemblyVersion(\"1.2.3\")] class P { static void Main() { } }", Path.Combine(main, exe), true);
            }
            Write("Browser.ini", "[Base]\r\nMarketUrl=" + Serve(path => json) + "download/\r\n");
            Write("UpgradeFlag.ini", "BrowserUpgrade\r\n");

            Assert.False(EnvTestHelper.CheckFilesNeedUpdate());
        }

        [Theory]
        [InlineData("110000", "", "110000")]
        // "00" (not located) falls back to the second service's cityCode.
        [InlineData("00", "440300", "440300")]
        public void GetLocalWebIPCid_ReadsCidOrFallsBackToCityCode(string cid, string cityCode, string expected)
        {
            var url = Serve(path => path.StartsWith("/cityjson")
                ? "var returnCitySN = {\"cip\": \"10.0.0.1\", \"cid\": \"" + cid + "\", \"cname\": \"x\"};"
                : "if(window.ipJson) {ipJson({\"ip\":\"10.0.0.1\",\"pro\":\"x\",\"cityCode\":\"" + cityCode + "\",\"city\":\"x\"});}");
            Write("Browser.ini", "[Api]\r\nIpCityUrl=" + url + "cityjson?ie=utf-8\r\nIpJsonUrl=" + url + "ipJson.jsp?callback=ipJson\r\n");

            Assert.Equal(expected, EnvTestHelper.GetLocalWebIPCid());
        }

        [Theory]
        [InlineData(3, 1, 10880, true, IEEnvError.安全等级异常)]
        [InlineData(0, 0, 10880, true, IEEnvError.启用弹出窗口阻止程序设置异常)]
        [InlineData(0, 1, 672, true, IEEnvError.TLS设置异常)]
        [InlineData(0, 1, 2688, true, IEEnvError.正常)]
        [InlineData(0, 1, 10880, false, IEEnvError.信任站点设置异常)]
        [InlineData(0, 1, 10880, true, IEEnvError.正常)]
        public void CheckEnvIE_ReportsTheFirstSettingOutOfOrder(int activeX, int popupMgr, int secureProtocols, bool trusted, IEEnvError expected)
        {
            const string host = "etax.beijing.chinatax.gov.cn";
            var url = Serve(path => "var returnCitySN = {\"cip\": \"10.0.0.1\", \"cid\": \"110000\", \"cname\": \"x\"};");
            Write("Browser.ini", "[Api]\r\nIpCityUrl=" + url + "cityjson\r\n");
            var rcu = Registry.CurrentUser;
            foreach (var zone in new[] { "1", "2", "3" })
            {
                using (var key = rcu.CreateSubKey(IeSettings + @"\Zones\" + zone))
                {
                    foreach (var item in EnvTestHelper.SafeLevelItems)
                        key.SetValue(item, 0);
                }
            }
            using (var key = rcu.CreateSubKey(IeSettings + @"\Zones\3"))
                key.SetValue("1200", activeX);
            using (var key = rcu.CreateSubKey(IeNewWindows))
                key.SetValue("PopupMgr", popupMgr);
            using (var key = rcu.CreateSubKey(IeSettings))
                key.SetValue("SecureProtocols", secureProtocols);
            rcu.DeleteSubKeyTree(IeSettings + @"\ZoneMap\Domains", false);
            rcu.CreateSubKey(IeSettings + @"\ZoneMap\Domains").Close();
            if (trusted)
            {
                rcu.CreateSubKey(IeSettings + @"\ZoneMap\Domains\" + host).Close();
            }

            Assert.Equal(expected, EnvTestHelper.CheckEnvIE());
            Assert.Equal(activeX != 0 ? new[] { "1200" } : new string[0], EnvTestHelper.InternetNeedSetSafeLevelItems);
            if (expected == IEEnvError.信任站点设置异常)
            {
                Assert.Equal(new[] { host }, EnvTestHelper.XrSiteAddressList);
            }
        }
    }
}
