using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Browser.CoreModels.Models;
using Browser.TaxBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Browser.Tests.TaxBrowser
{
    /// <summary>
    /// The browser's start: the settings it reads, and the call argument the Robot passes it.
    /// </summary>
    public class StartSettingsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "taxbrowser_" + Guid.NewGuid().ToString("N"));

        public StartSettingsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void Load_WritesDefaultsOnFirstStart_ThenReadsTheFile()
        {
            var first = StartSettings.Load(dir);

            Assert.Equal("Google", first.AppSettings.SE);
            Assert.Equal(58243, first.ProviderInfo.Port);
            Assert.Equal("http://127.0.0.1", first.ProviderInfo.Url);
            Assert.Null(first.AppSettings.ShowUIType);
            // The platform chooser rewrites ShowUIType by text, so the key must be in the file.
            var written = JObject.Parse(File.ReadAllText(Path.Combine(dir, "settings.json")));
            Assert.True(written.ContainsKey("ShowUIType"));
            Assert.True(Directory.Exists(first.UserDataBaseDir));
            Assert.Equal(Process.GetCurrentProcess().Id.ToString(), first.Session);

            written["Port"] = 58244;
            written["ShowUIType"] = "3";
            File.WriteAllText(Path.Combine(dir, "settings.json"), written.ToString());
            var second = StartSettings.Load(dir);

            Assert.Equal("3", second.AppSettings.ShowUIType);
            Assert.Equal(58244, second.ProviderInfo.Port);
            Assert.Equal(second.Session, second.ProviderInfo.ID);
        }

        [Fact]
        public void ParseCallArg_ReadsTheRobotsUrlEncodedJson()
        {
            var sent = new ProcessCallArg { TypeCode = 1, TaskName = "登录电子税务局", CallJson = "{\"Khxxid\":\"a b+c\"}" };
            // As the Robot's BrowserController starts the browser (HttpUtility.UrlEncode: a space becomes "+").
            var arg = WebUtility.UrlEncode(JsonConvert.SerializeObject(sent));

            var parsed = StartSettings.ParseCallArg(new[] { arg, "", "", "2" });

            Assert.Equal(1, parsed.TypeCode);
            Assert.Equal("登录电子税务局", parsed.TaskName);
            Assert.Equal(sent.CallJson, parsed.CallJson);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("not%20json")]
        public void ParseCallArg_NoTaskWithoutAValidArgument(string arg)
        {
            Assert.Null(StartSettings.ParseCallArg(arg == null ? new string[0] : new[] { arg }));
        }

        [Fact]
        public void HandOn_PostsTheTaskToTheRunningBrowsersProcessCall()
        {
            using (var server = new LoopbackServer((_, __) => "已接收"))
            {
                File.WriteAllText(Path.Combine(dir, "settings.json"), "{\"SE\":\"Google\",\"Url\":\"http://127.0.0.1\",\"Port\":" + server.Port + "}");
                var settings = StartSettings.Load(dir);

                var answer = settings.HandOn(new ProcessCallArg { TypeCode = 1, TaskName = "报关单申报退税", CallJson = "[\"1\"]" });

                Assert.True(server.WaitRequest(5000));
                Assert.Equal("已接收", answer);
                var (path, body) = server.Requests[0];
                Assert.Equal("/Tax/ProcessCall", path);
                var received = JsonConvert.DeserializeObject<ProcessCallArg>(body);
                Assert.Equal("报关单申报退税", received.TaskName);
                Assert.Equal("[\"1\"]", received.CallJson);
            }
        }
    }
}
