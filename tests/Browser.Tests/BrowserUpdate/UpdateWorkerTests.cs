using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Browser.Update;
using Xunit;

namespace Browser.Tests.BrowserUpdate
{
    /// <summary>
    /// The updater's steps (Browser.Update.UpdateWorker, which LoadWindow calls) on a temporary
    /// install folder, with the market served by a LoopbackServer that Browser.ini
    /// [Base] MarketUrl points at.
    /// </summary>
    public class UpdateWorkerTests : IDisposable
    {
        const string Pack = "BrowserUpgrade_TEST.zip";

        readonly string root = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
        readonly string main;
        readonly UpdateWorker worker;
        LoopbackServer market;

        public UpdateWorkerTests()
        {
            main = Path.Combine(root, "main");
            Directory.CreateDirectory(Path.Combine(main, "taxlib"));
            File.WriteAllText(Path.Combine(main, "Browser.TaxBrowser.exe"), "old exe");
            File.WriteAllText(Path.Combine(main, "taxlib", "rule.dll"), "old rule");
            File.WriteAllText(Path.Combine(main, "keep.txt"), "user file");
            worker = new UpdateWorker(main, Pack) { DownloadPath = Path.Combine(root, "dl") };
        }

        public void Dispose()
        {
            market?.Dispose();
            Directory.Delete(root, true);
        }

        static byte[] Zip(params (string name, string text)[] entries)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (var (name, text) in entries)
                    {
                        using (var w = new StreamWriter(zip.CreateEntry(name).Open()))
                            w.Write(text);
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>Serves body (or 404 when null) for every request and sets MarketUrl to it.</summary>
        void Market(byte[] body)
        {
            market = new LoopbackServer((_, __) => body);
            File.WriteAllText(Path.Combine(main, "Browser.ini"), $"[Base]\r\nMarketUrl={market.Url}download/\r\n");
        }

        string Read(params string[] path) => File.ReadAllText(Path.Combine(main, Path.Combine(path)));

        [Fact]
        public void Update_DownloadsPackFromMarket_UnzipsOverInstallFolder()
        {
            Market(Zip(("Browser.TaxBrowser.exe", "new exe"), ("taxlib/rule.dll", "new rule"), ("taxlib/added.dll", "added")));

            Assert.True(worker.DownloadPack());
            Assert.True(worker.Install());

            Assert.Equal(new[] { "/download/" + Pack }, market.Requests.Select(r => r.Path));
            Assert.Equal("new exe", Read("Browser.TaxBrowser.exe"));
            Assert.Equal("new rule", Read("taxlib", "rule.dll"));
            Assert.Equal("added", Read("taxlib", "added.dll"));
            Assert.Equal("user file", Read("keep.txt"));
            Assert.False(File.Exists(worker.PackFile));
        }

        [Fact]
        public void DownloadPack_PackAlreadyThere_IsUsedWithoutDownload()
        {
            Market(Zip(("Browser.TaxBrowser.exe", "from market")));
            Directory.CreateDirectory(worker.DownloadPath);
            File.WriteAllBytes(worker.PackFile, Zip(("Browser.TaxBrowser.exe", "local pack")));

            Assert.True(worker.DownloadPack());
            Assert.True(worker.Install());

            Assert.Empty(market.Requests);
            Assert.Equal("local pack", Read("Browser.TaxBrowser.exe"));
        }

        [Fact]
        public void DownloadPack_MarketLacksPack_FailsAndLeavesNoFile()
        {
            Market(null);

            Assert.False(worker.DownloadPack());

            Assert.Single(market.Requests);
            Assert.False(File.Exists(worker.PackFile));
            Assert.Equal("old exe", Read("Browser.TaxBrowser.exe"));
        }

        [Fact]
        public void Install_BrokenPack_RollsBackInstallFolder()
        {
            var zip = Zip(("Browser.TaxBrowser.exe", "new exe"), ("taxlib/added.dll", "added"), ("taxlib/rule.dll", new string('x', 4096)));
            // Corrupt the deflate data of the last entry (block type 11 is invalid), so extraction
            // fails after the first two entries were written.
            var name = Encoding.ASCII.GetBytes("taxlib/rule.dll");
            int at = 0;
            for (int i = 0; i < zip.Length - 4; i++)
            {
                if (zip[i] == 0x50 && zip[i + 1] == 0x4B && zip[i + 2] == 3 && zip[i + 3] == 4 && BitConverter.ToUInt16(zip, i + 26) == name.Length
                    && Encoding.ASCII.GetString(zip, i + 30, name.Length) == "taxlib/rule.dll")
                {
                    at = i + 30 + name.Length + BitConverter.ToUInt16(zip, i + 28);
                    break;
                }
            }
            Assert.NotEqual(0, at);
            zip[at] = 0xFF;
            Directory.CreateDirectory(worker.DownloadPath);
            File.WriteAllBytes(worker.PackFile, zip);

            Assert.False(worker.Install());

            Assert.Equal("old exe", Read("Browser.TaxBrowser.exe"));
            Assert.Equal("old rule", Read("taxlib", "rule.dll"));
            Assert.False(File.Exists(Path.Combine(main, "taxlib", "added.dll")));
            Assert.False(File.Exists(worker.PackFile));
        }

        [Theory]
        [InlineData("TEST\r\n", null, "https://markettest.download.example/download/" + Pack)]
        [InlineData("", null, "https://market.download.example/download/" + Pack)]
        [InlineData(null, null, "https://market.download.example/download/" + Pack)]
        [InlineData("TEST", "http://127.0.0.1:1/m/", "http://127.0.0.1:1/m/" + Pack)]
        public void GetDownloadUrl_FromMarketSettingOrEnvironment(string env, string marketUrl, string expected)
        {
            if (env != null)
                File.WriteAllText(Path.Combine(main, "RunEnvironment.ini"), env);
            if (marketUrl != null)
                File.WriteAllText(Path.Combine(main, "Browser.ini"), "[Base]\r\nMarketUrl=" + marketUrl + "\r\n");

            Assert.Equal(expected, worker.GetDownloadUrl());
        }
    }
}
