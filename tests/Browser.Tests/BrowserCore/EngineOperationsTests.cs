using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Browser.BrowserCore.Chrome;
using Browser.BrowserCore.IE;
using Browser.BrowserCore.Models;
using CefSharp;
using Xunit;

namespace Browser.Tests.BrowserCore
{
    /// <summary>
    /// What the automation API and the tab ask of the engine wrappers: the Chrome wrapper on the CefSharp
    /// stand-in (its request handler driven as Chromium drives it), the IE wrapper's downloader.
    /// </summary>
    public class EngineOperationsTests : IDisposable
    {
        private const string Robot = "http://127.0.0.1:58242/Robot/IsInnerApp";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "engine_" + Guid.NewGuid().ToString("N"));

        private class Request : IRequest
        {
            private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
            public Request(string url, string userAgent = null) { Url = url; headers["User-Agent"] = userAgent; }
            public ulong Identifier => 1;
            public string Url { get; }
            public string GetHeaderByName(string name) => headers[name];
            public void SetHeaderByName(string name, string value, bool overwrite) => headers[name] = value;
        }

        private class Response : IResponse
        {
            public string Charset => "utf-8";
        }

        public EngineOperationsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private static ChromeBrowserUserControl Chrome()
        {
            var control = new ChromeBrowserUserControl("", true, false);
            control.InitBrowserEvents();
            return control;
        }

        [Fact]
        public void ChromeNavigation_AsksBeforeNavigateOnce_AndTheBringFlag()
        {
            var control = Chrome();
            var asked = new List<string>();
            var flagged = new List<string>();
            control.BeforeNavigate += (s, e) => { asked.Add(e.newUrl); return e.newUrl.EndsWith("blocked"); };
            control.RequestBringFlag += (c, e) => { flagged.Add(e.arg); return false; };

            control.BaseBrowser.NavigateNoWait("http://127.0.0.1/a");
            control.BaseBrowser.NavigateNoWait("http://127.0.0.1/blocked");

            Assert.Equal(new[] { "http://127.0.0.1/a", "http://127.0.0.1/blocked" }, asked);
            Assert.Equal(new[] { "http://127.0.0.1/a" }, flagged);
            Assert.Equal("http://127.0.0.1/a", control.BaseBrowser.LocationURL);
        }

        [Fact]
        public void ChromeRequests_CarryTheSetUserAgent_AndTheFlagWhereItIsAsked()
        {
            var control = Chrome();
            control.RequestBringFlag += (c, e) => e.arg.StartsWith("http://127.0.0.1:58242");
            string Send(string url)
            {
                var request = new Request(url, "Chromium/84");
                ((IResourceRequestHandler)new ChromeRequestHandler.ResourceHandler(control)).OnBeforeResourceLoad(null, null, null, request, null);
                return request.GetHeaderByName("User-Agent");
            }

            Assert.Equal("Chromium/84", Send("http://127.0.0.1/page"));
            Assert.Equal("Chromium/84 KG/1.0", Send(Robot));
            control.BaseBrowser.UserAgent = "RPA/2.0";
            Assert.Equal("RPA/2.0", Send("http://127.0.0.1/page"));
            Assert.Equal("RPA/2.0 KG/1.0", Send(Robot));
        }

        [Fact]
        public void Collectors_KeepTheMatchingResponses_AndTheLoadStartScripts()
        {
            var control = Chrome();
            var browser = control.BaseBrowser;
            browser.AddRequestFilter("/api/list");
            IResourceRequestHandler listed = new ChromeRequestHandler.ResourceHandler(control), page = new ChromeRequestHandler.ResourceHandler(control);
            var request = new Request("http://127.0.0.1/api/list?p=1");
            Assert.Null(page.GetResourceResponseFilter(null, null, null, new Request("http://127.0.0.1/page"), null));
            var filter = listed.GetResourceResponseFilter(null, null, null, request, null);

            // Chromium hands the body on in pieces; what does not fit the output comes again.
            var body = Encoding.UTF8.GetBytes("{\"名称\":\"发票\",\"金额\":100}");
            var passedOn = new List<byte>();
            for (int offset = 0; ;)
            {
                var output = new MemoryStream(new byte[8]);
                var status = filter.Filter(new MemoryStream(body, offset, body.Length - offset), out long read, output, out long written);
                passedOn.AddRange(output.ToArray().Take((int)written));
                offset += (int)read;
                if (status == FilterStatus.Done) break;
            }
            listed.OnResourceLoadComplete(null, null, null, request, new Response(), UrlRequestStatus.Success, body.Length);

            Assert.Equal(body, passedOn);
            Assert.Equal(new[] { "{\"名称\":\"发票\",\"金额\":100}" }, browser.GetRequestFilter("/api/list", true));
            Assert.Null(browser.GetRequestFilter("/api/list", false));

            browser.AddLoadStartExecJs("/login", "window.x=1");
            Assert.Equal(new[] { "window.x=1" }, browser.LoadStartScripts("http://127.0.0.1/login?a=1"));
            Assert.Empty(browser.LoadStartScripts("http://127.0.0.1/home"));
            Assert.True(browser.RemoveLoadStartExecJs("/login"));
            Assert.Empty(browser.LoadStartScripts("http://127.0.0.1/login"));
        }

        [Fact]
        public void ChromeTab_PrintsToPdf_AndZoomsStepByStepWhileCtrlIsDown()
        {
            var control = Chrome();
            var pdf = Path.Combine(dir, "page.pdf");
            Assert.True(control.BaseBrowser.PrintToPdf(pdf, 0, true, false));
            Assert.Contains("/MediaBox [0 0 842 595]", File.ReadAllText(pdf));

            var ctrl = new List<bool>();
            control.CtrlKeyChanged += (s, down) => ctrl.Add(down);
            var shortcut = false;
            control.OnPreKeyEvent(null, null, KeyType.RawKeyDown, (int)Keys.ControlKey, 0, CefEventFlags.ControlDown, false, ref shortcut);
            control.OnPreKeyEvent(null, null, KeyType.RawKeyDown, (int)Keys.A, 0, CefEventFlags.ControlDown, false, ref shortcut);
            control.OnPreKeyEvent(null, null, KeyType.KeyUp, (int)Keys.ControlKey, 0, CefEventFlags.None, false, ref shortcut);
            Assert.Equal(new[] { true, false }, ctrl);

            Assert.Equal(110, control.BaseBrowser.Zoom(1));
            Assert.Equal(100, control.BaseBrowser.Zoom(-1));
            for (int i = 0; i < 10; i++)
            {
                control.BaseBrowser.Zoom(-1);
            }
            Assert.Equal(25, control.BaseBrowser.ZoomPercent);
        }

        [Fact]
        public void ChromeCookies_AreSetReadAndDeletedWithAllTheirFields()
        {
            var url = "http://cookies-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".test/";
            var expires = DateTime.Now.AddDays(1);

            Assert.True(ChromeSettings.SetCookie(url, new CookieModel { Name = "sid", Value = "a=1", Path = "/", Expires = expires, HttpOnly = true, Secure = true }));
            var cookie = Assert.Single(ChromeSettings.GetCookies(url + "page"));

            Assert.Equal(new object[] { "sid", "a=1", new Uri(url).Host, "/", expires, true, true },
                new object[] { cookie.Name, cookie.Value, cookie.Domain, cookie.Path, cookie.Expires, cookie.HttpOnly, cookie.Secure });
            Assert.Equal(1, ChromeSettings.DeleteCookies(url));
            Assert.Empty(ChromeSettings.GetCookies(url));
        }

        [Fact]
        public void IEDownload_AsksWhereToSave_ThenReportsTheFinishedFile()
        {
            var content = Encoding.UTF8.GetBytes(new string('x', 300000));
            using (var server = new LoopbackServer((path, body) => path.StartsWith("/files/") ? content : null))
            {
                var names = new List<string>();
                var updates = new List<DownloadModel>();
                var target = Path.Combine(dir, "saved.pdf");
                var handler = new IEDownloadHandler(m => { names.Add(m.FileName); return new DownloadResult { FullPath = target }; }, m => { updates.Add(m); return null; });

                handler.Start(server.Url + "files/" + Uri.EscapeDataString("报表.pdf"));

                Assert.Equal(new[] { "报表.pdf" }, names);
                var last = updates.Last();
                Assert.True(last.IsComplete && !last.IsInProgress && !last.IsCancelled);
                Assert.Equal(100, last.PercentComplete);
                Assert.Equal(content, File.ReadAllBytes(target));

                // Cancelled before it starts: nothing is written or reported.
                var cancelled = new IEDownloadHandler(m => new DownloadResult { IsCancel = true }, m => { updates.Add(m); return null; });
                var count = updates.Count;
                cancelled.Start(server.Url + "files/b.pdf");
                Assert.Equal(count, updates.Count);
            }
        }
    }
}
