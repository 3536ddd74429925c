using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Browser.Utils.HttpHost;
using Browser.Utils.SysCommon;
using Xunit;

namespace Browser.Tests.BrowserUtils
{
    /// <summary>
    /// Tests that change the current directory or the log path.
    /// </summary>
    [Collection("ProcessWideState")]
    public class ProcessWideTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "utils_" + Guid.NewGuid().ToString("N"));
        private readonly string oldCwd = Environment.CurrentDirectory;

        public ProcessWideTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldCwd;
            LogManager.LogPath = Path.Combine(ProcessUtil.GetCurExePath(), "Logger", Process.GetCurrentProcess().ProcessName);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RunBrowser_StartsAnExistingProgram_AndRefusesAMissingOne()
        {
            var marker = Path.Combine(dir, "started.txt");
            TestCompiler.Compile(
                "class P { static void Main(string[] a) { System.IO.File.WriteAllText(a[0], a[1]); } }",
                Path.Combine(dir, "FakeBrowser.exe"), true);
            Environment.CurrentDirectory = dir;

            Assert.Equal(0, BrowserExecutor.RunBrowser("FakeBrowser", "\"" + marker + "\" hello"));
            for (int i = 0; i < 100 && !File.Exists(marker); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("hello", File.ReadAllText(marker));

            Assert.Equal(-1, BrowserExecutor.RunBrowser("NoSuchBrowser"));
        }

        [Fact]
        public void LogManager_WritesLevelCallerAndMessage_ToTheDailyFile()
        {
            LogManager.LogPath = Path.Combine(dir, "Logger", "app");
            var id = Guid.NewGuid().ToString("N");

            LogManager.WriteLogEx(LOGLEVEL.INFOR, "信息" + id);
            LogManager.Error("错误" + id, new InvalidOperationException("boom"));
            LogManager.WriteException(LOGLEVEL.ERROR, "异常" + id, new Exception("outer", new Exception("inner")), 1);
            LogManager.WriteLogEx(LOGLEVEL.OFF, "关闭" + id);

            var file = Path.Combine(dir, "Logger", "app_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            Assert.Equal(file, LogManager.LogPath);
            var text = File.ReadAllText(file);
            Assert.Contains("][" + typeof(ProcessWideTests).FullName + "][" + nameof(LogManager_WritesLevelCallerAndMessage_ToTheDailyFile) + "]:信息" + id, text);
            Assert.Contains("[ERROR]", text);
            Assert.Contains("错误" + id + "boom", text);
            Assert.Contains("inner", text);
            Assert.DoesNotContain("关闭" + id, text);
        }

        [Fact]
        public void IniManager_WritesAndReadsValuesBySection()
        {
            var ini = Path.Combine(dir, "sub", "Browser.ini");

            Assert.Equal("def", IniManager.GetStringValue(ini, "Base", "CloseType", "def"));
            IniManager.WriteValue(ini, "Base", "CloseType", "1");
            IniManager.WriteValue(ini, "Chrome", "UseCache", "1");
            ini.WriteValue("Base", "CloseType", "0");
            IniManager.WriteValue(ini, "Base", "ShowUIType", "中文");

            Assert.Equal("0", ini.GetStringValue("Base", "CloseType", ""));
            Assert.Equal("中文", IniManager.GetStringValue(ini, "Base", "ShowUIType", ""));
            Assert.Equal("1", IniManager.GetStringValue(ini, "Chrome", "UseCache", ""));
            Assert.Equal("", IniManager.GetStringValue(ini, "Chrome", "CloseType", ""));
            Assert.Equal(new[] { "[Base]", "CloseType=0", "ShowUIType=中文", "[Chrome]", "UseCache=1" }, File.ReadAllLines(ini, System.Text.Encoding.Default));
        }
    }
}
