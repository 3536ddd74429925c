using Browser.Robot.HttpHost;
using Browser.Tests.BrowserUtils;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;

namespace Browser.Tests.Robot
{
    /// <summary>
    /// The Robot's route groups through the real controllers; the programs it starts are the
    /// test's own stand-ins that record their arguments (the working folder is changed).
    /// </summary>
    [Collection("ProcessWideState")]
    public class RobotControllerTests : IClassFixture<RobotFixture>
    {
        private const string RecordArgs = "class P { static void Main(string[] a) { System.IO.File.WriteAllLines(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, \"args.txt\"), a); } }";
        private const string Nsrsbh = "91321000MA1AAAA01A";
        private readonly RobotFixture robot;

        public RobotControllerTests(RobotFixture robot)
        {
            this.robot = robot;
        }

        private int Code(string path, string body = null) => (int)robot.Call(path, body)["Code"];

        /// <summary>
        /// Runs action with a new empty temp folder as the working folder
        /// </summary>
        private static void InTempFolder(Action<string> action)
        {
            var dir = Path.Combine(Path.GetTempPath(), "robot-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var cwd = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(dir);
                action(dir);
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(dir, true);
            }
        }

        private static string WaitArgs(string dir)
        {
            var file = Path.Combine(dir, "args.txt");
            for (int i = 0; i < 200; i++)
            {
                if (File.Exists(file))
                {
                    var text = File.ReadAllText(file).Trim();
                    if (text.Length > 0)
                    {
                        return text;
                    }
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("the started program recorded no arguments");
        }

        [Fact]
        public void Stop_EndsTheRobotsRun()
        {
            var url = "http://127.0.0.1:" + Loopback.FreePort();
            var run = new Thread(() => SingleRPAHost.Run("http://127.0.0.1", new Uri(url).Port)) { IsBackground = true };
            run.Start();
            JToken ping = null;
            for (int i = 0; i < 100 && ping == null; i++)
            {
                try { ping = RobotFixture.Send(url + "/FstpRPA/Ping"); } catch (WebException) { Thread.Sleep(100); }
            }
            Assert.Equal("Pong", (string)ping?["Data"]);
            // The browser's automation routes are the browser's own service's.
            Assert.Equal(404, Loopback.Send("POST", url + "/Web/Browser/status", "{}").Status);

            try { RobotFixture.Send(url + "/FstpRPA/Stop", ""); } catch (Exception) { }

            Assert.True(run.Join(10000));
        }

        [Theory]
        [InlineData("Mozilla/5.0 (Windows NT 10.0; WOW64) KG/1.0", 0)]
        [InlineData("Mozilla/5.0 (Windows NT 10.0; WOW64)", -998)]
        public void IsInnerApp_AcceptsOnlyTheProductsUserAgent(string userAgent, int code)
        {
            Assert.Equal(code, (int)robot.Call("/Robot/IsInnerApp", null, userAgent)["Code"]);
        }

        [Fact]
        public void DzswjLogin_StartsTheBrowserWithTheUrlEncodedTask_OrSaysItIsNotInstalled()
        {
            // browserDB.db beside the program (its closing flag) is the browser's own file and stays.
            InTempFolder(dir =>
            {
                var body = "{\"Khxxid\":\"KH001\",\"nsrsbh\":\"" + Nsrsbh + "\"}";
                Assert.Equal(-1007, Code("/Browser/DzswjLogin", body));

                TestCompiler.Compile(RecordArgs, Path.Combine(dir, "Browser.TaxBrowser.exe"), true);
                Assert.Equal(0, Code("/Browser/DzswjLogin", body));

                var call = JObject.Parse(WebUtility.UrlDecode(WaitArgs(dir)));
                Assert.Equal("登录电子税务局", (string)call["TaskName"]);
                Assert.Equal(1, (int)call["TypeCode"]);
                Assert.True(JToken.DeepEquals(JObject.Parse(body), JObject.Parse((string)call["CallJson"])));
            });
        }

        [Theory]
        [InlineData("/Browser/GotoDrawbackFp", "{\"nsrsbh\":\"" + Nsrsbh + "\"}", "客户ID不能为空")]
        [InlineData("/Browser/ApplyDrawback", "[]", "报关单ID列表不能为空")]
        public void DrawbackTasks_RefuseARequestWithoutItsIds(string path, string body, string msg)
        {
            var result = robot.Call(path, body);

            Assert.Equal((-30001, msg), ((int)result["Code"], (string)result["Msg"]));
        }

        [Fact]
        public void Fpdkgx_LogsInSelectsCountsAndConfirmsTheInvoices()
        {
            var login = robot.Call("/Fpdkgx/ArchiveInfo", "{\"nsrsbh\":\"" + Nsrsbh + "\",\"mm\":\"88888888\"}");
            Assert.Equal("扬州甲贸易有限公司", (string)login["Data"]["nsrmc"]);
            Assert.Equal((string)login["Data"]["token"], (string)robot.Call("/Fpdkgx/QueryGXToken", "{}")["Data"]);
            Assert.Equal("202512", (string)robot.Call("/Fpdkgx/DeclareInfo", "{}")["Data"]["skssq"]);
            Assert.Equal(3, robot.Call("/Fpdkgx/Query", "{\"gxzt\":\"0\"}")["Data"].Count());
            Assert.Equal(5000m, (decimal)robot.Call("/Fpdkgx/QueryDpcx", "{\"fpdm\":\"032002100111\",\"fphm\":\"10000002\"}")["Data"]["je"]);

            var select = "{\"gxzt\":\"1\",\"invoices\":[{\"fpdm\":\"032002100111\",\"fphm\":\"10000001\"},{\"fpdm\":\"\",\"fphm\":\"25322000000000000301\"}]}";
            Assert.Equal(2, (int)robot.Call("/Fpdkgx/DeductInvoices", select)["Data"]);
            var count = robot.Call("/Fpdkgx/FpSqtj", "{}")["Data"];
            Assert.Equal((2, 1348m), ((int)count["fs"], (decimal)count["se"]));
            Assert.Equal(-9004, Code("/Fpdkgx/DeductInvoices", select));
            Assert.Equal(-90010, Code("/Fpdkgx/FpTjqr", "{\"qrmm\":\"000000\"}"));
            Assert.Equal(0, Code("/Fpdkgx/FpTjqr", "{\"qrmm\":\"123456\"}"));
            Assert.Equal(-9007, Code("/Fpdkgx/FpTjqx", "{}"));
            Assert.Equal("2", (string)robot.Call("/Fpdkgx/GetTaxStatus", "{}")["Data"]["tjzt"]);
        }

        [Fact]
        public void WhileATaskRuns_FpdkRoutesAnswerBusy()
        {
            Assert.True(SingleRPAHost.TrySetBusy("打开打印控件"));
            try
            {
                Assert.Equal(-1001, Code("/Fpdkgx/DeclareInfo", "{}"));
                Assert.False((bool)robot.Call("/Fpdkgx/FstpRPAState", "{}")["Data"]["IsRPA"]);
            }
            finally
            {
                SingleRPAHost.UnBusy("打开打印控件");
            }
            Assert.True((bool)robot.Call("/Fpdkgx/FstpRPAState", "{}")["Data"]["IsRPA"]);
        }

        [Fact]
        public void ChinaPortLoad_ListsTheDeclarationsExportedInTheRange()
        {
            var post = robot.Call("/ChinaPort/Load", "{\"nsrsbh\":\"" + Nsrsbh + "\",\"startDate\":\"2025-11-01\",\"endDate\":\"2025-12-31\"}");
            var get = robot.Call("/ChinaPort/Load?nsrsbh=" + Nsrsbh + "&startDate=2025-12-01&endDate=2025-12-31");

            Assert.Equal(new[] { "223320251000012345", "223320251000012399" }, post["Data"].Select(d => (string)d["entryId"]));
            Assert.Equal(new[] { "223320251000012399" }, get["Data"].Select(d => (string)d["entryId"]));
        }

        [Theory]
        [InlineData("{\"nsrsbh\":\"" + Nsrsbh + "\"}", -1003)]
        [InlineData("{\"nsrsbh\":\"" + Nsrsbh + "\",\"startDate\":\"2025-12-31\",\"endDate\":\"2025-11-01\"}", -3000)]
        public void ChinaPortLoad_RefusesAMissingOrReversedRange(string body, int code)
        {
            Assert.Equal(code, Code("/ChinaPort/Load", body));
        }

        [Fact]
        public void OpenPrinterControl_WithoutThePrintControl_Fails()
        {
            InTempFolder(dir => Assert.Equal("打开打印控件失败", (string)robot.Call("/Robot/OpenPrinterControl", "{\"fphm\":\"10000001\"}")["Msg"]));
        }

        [Theory]
        [InlineData("/Robot/OpenPrinterControl", 0, "{\"fphm\":\"10000001\",\"fpdm\":\"032002100111\",\"buy\":{\"companyName\":\"扬州甲贸易有限公司\"},\"goods\":[{\"name\":\"水泥\",\"count\":\"10\"}],\"comment\":\"C:\\\\a \\\"b\\\"\"}")]
        [InlineData("/Robot/OpenQdPrinterControl", 1, "{\"buyerName\":\"扬州甲贸易有限公司\",\"fphm\":\"10000001\",\"goods\":[{\"name\":\"水泥\"}]}")]
        public void OpenPrinterControl_StartsThePrintControlWithTheWholeRequest(string path, int typeCode, string body)
        {
            InTempFolder(dir =>
            {
                var printer = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Printer")).FullName;
                try
                {
                    TestCompiler.Compile(RecordArgs, Path.Combine(printer, "Browser.PrinterControl.exe"), true);

                    Assert.Equal(0, Code(path, body));

                    var call = JObject.Parse(WaitArgs(printer));
                    Assert.Equal(typeCode, (int)call["TypeCode"]);
                    Assert.True(JToken.DeepEquals(JObject.Parse(body), JObject.Parse((string)call["CallJson"])));
                }
                finally
                {
                    Directory.Delete(printer, true);
                }
            });
        }

        [Theory]
        [InlineData("/Robot/OpenPrinterControl", "{\"fpdm\":\"032002100111\"}")]
        [InlineData("/Robot/OpenQdPrinterControl", "{\"buyerName\":\"扬州甲贸易有限公司\"}")]
        public void OpenPrinterControl_RefusesARequestWithoutTheInvoiceNumber(string path, string body)
        {
            Assert.Equal("缺少必要参数", (string)robot.Call(path, body)["Msg"]);
        }

        [Fact]
        public void InvoiceDownload_DownloadsTheInvoicesTheTaxDisksCompanyIssued()
        {
            var result = robot.Call("/TaxControl/InvoiceDownload", "{\"Nsrsbh\":\"" + Nsrsbh + "\",\"Pwd\":\"88888888\"}");

            Assert.Equal(new[] { "20000001" }, result["Data"].Select(f => (string)f["fphm"]));
        }

        [Theory]
        [InlineData("/TaxControl/InvoiceDownload", "{\"Nsrsbh\":\"" + Nsrsbh + "\",\"Pwd\":\"11111111\"}", -10008)]
        [InlineData("/TaxControl/InvoiceDownload", "{\"Nsrsbh\":\"" + Nsrsbh + "\"}", -10004)]
        [InlineData("/TaxControl/CheckDevice", "{}", -60002)]
        [InlineData("/TaxControl/SwitchTaxBox", "999", -60001)]
        public void TaxControlRoutes_RefuseWithoutTheDeviceOrItsPassword(string path, string body, int code)
        {
            Assert.Equal(code, Code(path, body));
        }

        [Theory]
        [InlineData("/DecControl/PCDecState", "{}", -1003)]
        [InlineData("/DecControl/PCDecState", "{\"AreaCode\":\"31\"}", 0)]
        [InlineData("/DecControl/RunDec", "{\"UserId\":\"U1001\"}", -1003)]
        public void DecControl_ChecksItsParameters(string path, string body, int code)
        {
            Assert.Equal(code, Code(path, body));
        }
    }
}
