using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Browser.Tests.TSSBAssistantTool
{
    /// <summary>
    /// Runs the installed bin/TSSBAssistantTool.exe under mono against the EportCrypto stand-in,
    /// whose card (PIN file) lives in a fresh temp folder per test.
    /// </summary>
    public class TSSBAssistantToolTests : IDisposable
    {
        const string GbXml = "<?xml version=\"1.0\" encoding=\"gb2312\"?><报文>数据</报文>";

        readonly string dir = Path.Combine(Path.GetTempPath(), "tssb-" + Guid.NewGuid().ToString("N"));

        public TSSBAssistantToolTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        [Theory]
        [InlineData(-1)]
        [InlineData(-1, "1234", "1")]
        [InlineData(-1, "1234", "1", "<x/>", "extra")]
        [InlineData(-2, "1234", "1", "")]
        [InlineData(-2, "1234", "2", "blank.xml")]
        [InlineData(-3, "1234", "2", "missing.xml")]
        public void ToolErrors(int code, params string[] args)
        {
            File.WriteAllText(Path.Combine(dir, "blank.xml"), " \r\n");
            Assert.Equal(code, (int)Run(args)["Code"]);
        }

        [Theory]
        [InlineData(null, "1234", 50140)]
        [InlineData("1234", "9999", 51070)]
        public void CardErrors(string cardPin, string pwd, int code)
        {
            if (cardPin != null)
                File.WriteAllText(Path.Combine(dir, "eportcard.pin"), cardPin + "\n");

            var res = Run(pwd, "1", "<x/>");

            Assert.Equal(code, (int)res["Code"]);
            Assert.EndsWith("错误码：" + code, (string)res["Msg"]);
            Assert.Null((string)res["Data"]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void Decrypt_RightPin_GivesTheDataAsUtf8(string dataType)
        {
            File.WriteAllText(Path.Combine(dir, "eportcard.pin"), "1234\n");
            File.WriteAllText(Path.Combine(dir, "data.xml"), GbXml);

            var res = Run("1234", dataType, dataType == "1" ? GbXml : "data.xml");

            Assert.Equal(0, (int)res["Code"]);
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\"?><报文>数据</报文>", (string)res["Data"]);
        }

        JObject Run(params string[] args)
        {
            var psi = new ProcessStartInfo("mono")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            psi.Arguments = "\"" + ExePath() + "\"";
            foreach (var a in args)
                psi.Arguments += " \"" + a.Replace("\"", "\\\"") + "\"";
            psi.EnvironmentVariables["EPORT_CARD_PIN_FILE"] = Path.Combine(dir, "eportcard.pin");
            psi.EnvironmentVariables["LC_ALL"] = "C.UTF-8";

            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(30000), "TSSBAssistantTool did not exit");
                return JObject.Parse(output.Trim());
            }
        }

        static string ExePath()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (d != null && !File.Exists(Path.Combine(d.FullName, "Browser.sln")))
                d = d.Parent;
            Assert.NotNull(d);
            return Path.Combine(d.FullName, "bin", "TSSBAssistantTool.exe");
        }
    }
}
