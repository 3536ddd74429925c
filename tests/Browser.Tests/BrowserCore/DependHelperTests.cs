using System;
using System.IO;
using System.IO.Compression;
using Browser.BrowserCore.Chrome;
using Xunit;

namespace Browser.Tests.BrowserCore
{
    /// <summary>
    /// The ceflib package: downloaded from the setting's URL (a local folder here) into
    /// LocalApplicationData\Cysalia and unzipped into the program folder's ceflib.
    /// </summary>
    [Collection("ProcessWideState")]
    public class DependHelperTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bcore_" + Guid.NewGuid().ToString("N"));
        private readonly string server;
        private readonly string oldXdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string ceflib = Path.Combine(DependHelper.AppPath, "ceflib");
        private readonly string ini = Path.Combine(DependHelper.AppPath, "Browser.ini");
        private readonly byte[] oldIni;

        public DependHelperTests()
        {
            server = Path.Combine(dir, "server");
            Directory.CreateDirectory(server);
            // LocalApplicationData follows XDG_DATA_HOME under Mono.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "local"));
            oldIni = File.Exists(ini) ? File.ReadAllBytes(ini) : null;
            if (Directory.Exists(ceflib)) Directory.Delete(ceflib, true);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldXdg);
            if (Directory.Exists(ceflib)) Directory.Delete(ceflib, true);
            if (oldIni != null) File.WriteAllBytes(ini, oldIni);
            else if (File.Exists(ini)) File.Delete(ini);
            Directory.Delete(dir, true);
        }

        private string Url => new Uri(server + "/").AbsoluteUri;

        private string LocalZip => Path.Combine(dir, "local", "Cysalia", "ceflib.zip");

        /// <summary>A ceflib package holding the CefSharp stand-in (version 84).</summary>
        private void ServePackage(string name)
        {
            var path = Path.Combine(server, name);
            if (File.Exists(path)) File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(typeof(CefSharp.Cef).Assembly.Location, "CefSharp.Core.dll");
                zip.CreateEntry("locales/zh-CN.pak").Open().Dispose();
            }
        }

        [Fact]
        public void LoadAndInstallEnv_DownloadsAndUnzipsThePackage()
        {
            ServePackage("ceflib.zip");
            Assert.Equal(1, DependHelper.CheckChromeEnv());

            Assert.True(DependHelper.LoadAndInstallEnv(Url, out string error, 60000), error);

            Assert.True(File.Exists(LocalZip));
            Assert.True(File.Exists(Path.Combine(ceflib, "CefSharp.Core.dll")));
            Assert.True(File.Exists(Path.Combine(ceflib, "locales", "zh-CN.pak")));
            Assert.Equal(0, DependHelper.CheckChromeEnv());
        }

        [Fact]
        public void BrokenPackage_IsRefused_ThenRedownloadAndRetryUnZipInstall()
        {
            File.WriteAllText(Path.Combine(server, "ceflib.zip"), "not a zip");

            Assert.False(DependHelper.LoadAndInstallEnv(Url, out string error, 60000));
            Assert.NotNull(error);
            Assert.False(File.Exists(Path.Combine(ceflib, "CefSharp.Core.dll")));
            Assert.Equal(1, DependHelper.CheckChromeEnv());
            // The downloaded file is kept, so "重新安装" unzips it again (and refuses it again).
            Assert.True(File.Exists(LocalZip));
            Assert.False(DependHelper.RetryUnZip(LocalZip));

            // "重新下载": the start page deletes the local file, then installs again.
            ServePackage("ceflib.zip");
            File.Delete(LocalZip);
            Assert.True(DependHelper.LoadAndInstallEnv(Url, out error, 60000), error);

            // With the package downloaded, a lost ceflib comes back from the local file alone.
            Directory.Delete(ceflib, true);
            File.Delete(Path.Combine(server, "ceflib.zip"));
            Assert.True(DependHelper.RetryUnZip(LocalZip));
            Assert.Equal(0, DependHelper.CheckChromeEnv());
        }

        [Fact]
        public void MissingPackage_FailsWithAnError()
        {
            Assert.False(DependHelper.LoadAndInstallEnv(Url, out string error, 60000));
            Assert.Contains("下载失败", error);
            // Nothing is left behind for the next attempt to take as the package.
            var cysalia = Path.GetDirectoryName(LocalZip);
            Assert.Empty(Directory.Exists(cysalia) ? Directory.GetFiles(cysalia) : new string[0]);
        }

        [Fact]
        public void CheckChromeEnv_TellsAWrongVersionFromAMissingOne()
        {
            ServePackage("ceflib.zip");
            Assert.True(DependHelper.LoadAndInstallEnv(Url, out string error, 60000), error);

            // Browser.Update writes the version it switched to; the installed stand-in is 84.
            File.WriteAllText(ini, "[Base]\r\nChromeVersion=107\r\n");
            Assert.Equal(107, DependHelper.CeflibVersion);
            Assert.Equal(2, DependHelper.CheckChromeEnv());

            File.WriteAllText(ini, "[Base]\r\nChromeVersion=84\r\n");
            Assert.Equal(0, DependHelper.CheckChromeEnv());
        }

        [Fact]
        public void LoadAndInstallDiff_UnzipsOverCeflib()
        {
            ServePackage("ceflib.zip");
            Assert.True(DependHelper.LoadAndInstallEnv(Url, out string error, 60000), error);
            var diff = Path.Combine(server, "ceflibDiff.zip");
            using (var zip = ZipFile.Open(diff, ZipArchiveMode.Create))
            {
                using (var w = new StreamWriter(zip.CreateEntry("locales/zh-CN.pak").Open())) w.Write("new");
            }

            Assert.True(DependHelper.LoadAndInstallDiff(Url));

            Assert.Equal("new", File.ReadAllText(Path.Combine(ceflib, "locales", "zh-CN.pak")));
            Assert.False(DependHelper.LoadAndInstallDiff(""));
        }

        [Fact]
        public void ResolverCeflibPath_LoadsCefSharpFromCeflib()
        {
            ServePackage("ceflib.zip");
            Assert.True(DependHelper.LoadAndInstallEnv(Url, out string error, 60000), error);

            var asm = DependHelper.ResolverCeflibPath(null, new ResolveEventArgs("CefSharp.Core, Version=84.0.0.0, Culture=neutral, PublicKeyToken=null"));
            Assert.Equal(Path.GetFullPath(Path.Combine(ceflib, "CefSharp.Core.dll")), Path.GetFullPath(asm.Location));
            Assert.Null(DependHelper.ResolverCeflibPath(null, new ResolveEventArgs("Newtonsoft.Json, Version=13.0.0.0")));
        }
    }
}
