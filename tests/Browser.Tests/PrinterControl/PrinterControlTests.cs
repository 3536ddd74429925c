using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using Browser.PrintControl;
using Browser.PrintControl.Frm;
using Browser.PrinterControl.Models;
using Browser.PrinterControl.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Browser.Tests.PrinterControl
{
    /// <summary>
    /// The print control (006): argument parsing into the two layouts, the layouts' data mapping and
    /// pages, the per-printer margin config, the telemetry event, and a malformed start argument.
    /// No display and no printer needed; files go to a temp folder per test.
    /// </summary>
    public class PrinterControlTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "printer-" + Guid.NewGuid().ToString("N"));

        public PrinterControlTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        static InvoiceGoodVO Good(int i) => new InvoiceGoodVO { name = "商品" + i, type = "规格" + i, unit = "个", count = i.ToString(), price = "10.00", totalPrice = (10 * i) + ".00", taxRate = "13%", taxPrice = (1.3 * i).ToString("0.00") };

        static ProcessCallArg Arg(int typeCode, object request) =>
            new ProcessCallArg { TypeCode = typeCode, TaskName = "打开打印控件", CallJson = JsonConvert.SerializeObject(request) };

        static PrinterRequest InvoiceRequest(int goods) => new PrinterRequest
        {
            type = "电子发票（增值税专用发票）", fpdm = "032002300111", fphm = "12345678", publishTime = "2024年05月20日", eZzFpHm = "24320000000012345678",
            buy = new InvoiceCompanyVO { companyName = "扬州示例商贸有限公司", taxPayerNumber = "91321000MA1X2Y3Z4W" },
            sell = new InvoiceCompanyVO { companyName = "南京示例科技股份有限公司", taxPayerNumber = "91320100MA1A2B3C4D" },
            goods = Enumerable.Range(1, goods).Select(Good).ToList(),
            totalPrice = "450.00", taxPrice = "58.50", totalPriceWithTax = "508.50", totalPriceWithTaxCN = "伍佰零捌圆伍角", kpr = "张三",
            sdzpQrcodeUrl = "https://inv.example.invalid/verify?fphm=12345678"
        };

        static PrinterQdRequest ListRequest(int goods) => new PrinterQdRequest
        {
            buyerName = "扬州示例商贸有限公司", sellerName = "南京示例科技股份有限公司", fpdm = "032002300111", fphm = "12345679",
            goods = Enumerable.Range(1, goods).Select(Good).ToList(),
            xjTotalPrice = "4650.00", zkTotalPrice = "-100.00", totalPrice = "4550.00", taxPrice = "591.50", comment = "备注文字", publishTime = "2024年05月20日"
        };

        static string[] Contents(List<PrintInfo> page, string name) => page.Where(x => x.Name == name).Select(x => x.Content).ToArray();

        [Theory]
        [InlineData(0, typeof(Invoice), typeof(PrinterRequest))]
        [InlineData(1, typeof(DetailedList), typeof(PrinterQdRequest))]
        public void Argument_TypeCodePicksTheLayoutAndItsRequest(int typeCode, Type layout, Type request)
        {
            var frm = FrmPrintSetting.CreateFrmPrint(Arg(typeCode, new { fpdm = "032002300111", fphm = "12345678" }));

            Assert.IsType(layout, frm);
            Assert.IsType(request, frm.model);
            Assert.Equal("12345678", Contents(frm.page_printInfo[0], "fphm").Single());
            Assert.Equal(new Size(frm.width_p, frm.height_p), frm._mainInvoiceBitmap.Size);
        }

        [Fact]
        public void Argument_BadTypeOrCallJsonThrows()
        {
            Assert.Throws<ArgumentException>(() => FrmPrintSetting.CreateFrmPrint(new ProcessCallArg { TypeCode = 7, CallJson = "{}" }));
            Assert.ThrowsAny<JsonException>(() => FrmPrintSetting.CreateFrmPrint(new ProcessCallArg { TypeCode = 0, CallJson = "{not json" }));
        }

        [Fact]
        public void Argument_MalformedIsLoggedAndNoWindowOpens()
        {
            var psi = new ProcessStartInfo("mono", "\"" + ExePath() + "\" \"{\\\"TypeCode\\\":0,\\\"CallJson\\\":\"")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables.Remove("DISPLAY");

            using (var p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(60000), "the print control did not exit");
                Assert.Equal(0, p.ExitCode);
            }
            string log = File.ReadAllText(Directory.GetFiles(dir, "*.nlog").Single());
            Assert.Contains("入参：{\"TypeCode\":0,\"CallJson\":", log);
            Assert.Contains("程序异常=>", log);
        }

        [Fact]
        public void Invoice_MapsTheRequestAndSplitsGoodsIntoInvoices()
        {
            var frm = FrmPrintSetting.CreateFrmPrint(Arg(0, InvoiceRequest(Invoice.GoodsRows + 1)));

            Assert.Equal(2, frm.page_printInfo.Count);
            var first = frm.page_printInfo[0];
            var second = frm.page_printInfo[1];
            Assert.Equal(Enumerable.Range(1, Invoice.GoodsRows).Select(i => "商品" + i), Contents(first, "goods.name"));
            Assert.Equal(new[] { "商品9" }, Contents(second, "goods.name"));
            foreach (var page in new[] { first, second })
            {
                Assert.Equal("扬州示例商贸有限公司", Contents(page, "buy.companyName").Single());
                Assert.Equal("91320100MA1A2B3C4D", Contents(page, "sell.taxPayerNumber").Single());
                Assert.Equal("¥508.50", Contents(page, "totalPriceWithTax").Single());
                Assert.Equal("伍佰零捌圆伍角", Contents(page, "totalPriceWithTaxCN").Single());
            }
            var qr = first.Single(x => x.Name == "qrcode");
            Assert.Equal(PrintType.QrCode, qr.PrtType);
            Assert.NotNull(qr.Image);
            // the goods rows sit one under another in the name column
            Assert.Equal(Enumerable.Range(0, Invoice.GoodsRows).Select(i => 210 + i * 20), first.Where(x => x.Name == "goods.name").Select(x => x.Start.Y));
        }

        [Fact]
        public void DetailedList_NumbersRowsAcrossPagesWithTotalsOnTheLast()
        {
            var frm = FrmPrintSetting.CreateFrmPrint(Arg(1, ListRequest(DetailedList.GoodsRows + 5)));

            Assert.Equal(2, frm.page_printInfo.Count);
            var first = frm.page_printInfo[0];
            var last = frm.page_printInfo[1];
            Assert.Equal("共2页 第1页", Contents(first, "pageNo").Single());
            Assert.Equal("共2页 第2页", Contents(last, "pageNo").Single());
            Assert.Equal(Enumerable.Range(26, 5).Select(i => i.ToString()), Contents(last, "goods.no"));
            Assert.Equal("商品26", Contents(last, "goods.name").First());
            Assert.Empty(Contents(first, "totalPrice"));
            Assert.Equal("4550.00", Contents(last, "totalPrice").Single());
            Assert.Equal("4650.00", Contents(last, "xjTotalPrice").Single());
            Assert.Equal("-100.00", Contents(last, "zkTotalPrice").Single());
            Assert.Equal("备注文字", Contents(last, "comment").Single());
            Assert.Equal("扬州示例商贸有限公司", Contents(last, "buyerName").Single());
        }

        [Fact]
        public void PrintPage_DrawsEachPageAtTheMargins()
        {
            var frm = FrmPrintSetting.CreateFrmPrint(Arg(1, ListRequest(DetailedList.GoodsRows + 1)));
            frm.txtLeftMarginText = "10";
            frm.txtTopMarginText = "10";
            frm.Margin_TextChanged(null, EventArgs.Empty);

            var more = new List<bool>();
            using (var bmp = new Bitmap(frm.width_p + 100, frm.height_p + 100))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                for (int i = 0; i < 2; i++)
                {
                    var e = new PrintPageEventArgs(g, Rectangle.Empty, Rectangle.Empty, null);
                    frm.pd_PrintStringPage(null, e);
                    more.Add(e.HasMorePages);
                }
                // the goods table's top-left corner (60,175), moved by 10 mm (39 hundredths of an inch)
                Assert.True(bmp.GetPixel(60 + 39, 175 + 39).GetBrightness() < 0.5f);
                Assert.Equal(1f, bmp.GetPixel(60, 175).GetBrightness());
            }
            Assert.Equal(new[] { true, false }, more);
            frm.pd_EndPrint(null, null);
            Assert.Equal(0, frm.page);
        }

        [Fact]
        public void MarginConfig_SavedPerPrinterAndTypeAndRestored()
        {
            string config = Path.Combine(dir, "VELROBEXPrinterControl", "printerConfig");
            var invoice = new Invoice { configPath = config, cmbPrintNameText = "PDF", txtLeftMarginText = "5", txtTopMarginText = "3" };
            invoice.AddMarginConfig();
            invoice.SaveMarginConfig();
            var list = new DetailedList { configPath = config, cmbPrintNameText = "PDF", txtLeftMarginText = "1.5", txtTopMarginText = "-2" };
            list.GetMarginConfig();
            list.AddMarginConfig();
            list.SaveMarginConfig();

            var again = new Invoice { configPath = config };
            again.GetMarginConfig();
            Assert.Equal(new[] { "PDF", "5", "3" }, new[] { again.cmbPrintNameText, again.txtLeftMarginText, again.txtTopMarginText });
            var listAgain = new DetailedList { configPath = config };
            listAgain.GetMarginConfig();
            Assert.Equal(new[] { "PDF", "1.5", "-2" }, new[] { listAgain.cmbPrintNameText, listAgain.txtLeftMarginText, listAgain.txtTopMarginText });

            string[] shown = null;
            listAgain.ylAction = (name, left, top) => shown = new[] { name, left, top };
            listAgain.cmbPrintNameText = "Other";
            listAgain.ChangeMarginConfig();
            Assert.Equal(new[] { "Other", "0", "0" }, shown);
        }

        [Theory]
        [InlineData("", "0")]
        [InlineData(null, "0")]
        [InlineData("abc", "0")]
        [InlineData(" 2.5 ", "2.5")]
        public void MarginConfig_StoresTheMarginAsANumber(string text, string stored)
        {
            var frm = new Invoice { configPath = Path.Combine(dir, "printerConfig"), cmbPrintNameText = "PDF", txtLeftMarginText = text, txtTopMarginText = "1" };
            frm.AddMarginConfig();

            Assert.Equal(stored, frm._printerConfig.Single().leftMargin);
            Assert.Equal("Invoice", frm._printerConfig.Single().type);
        }

        [Fact]
        public void Savelog_SendsThePrintEventToTheLogServer()
        {
            using (var server = new LoopbackServer((_, __) => "1"))
            {
                // RunEnvironment.ini may hold the stand-in server's address instead of an environment name
                typeof(SapAPI).GetField("CspBaseUrl", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, SapAPI.ToCspAPIUrl(server.Url + "\r\n"));
                var frm = FrmPrintSetting.CreateFrmPrint(Arg(0, InvoiceRequest(1)));
                frm.cmbPrintNameText = "PDF";
                frm.txtLeftMarginText = "5";
                frm.txtTopMarginText = "3";

                frm.Savelog(FrmPrintButton.PrintAndSave);

                Assert.True(server.WaitRequest(30000), "no request reached the log server");
                var (path, body) = server.Requests[0];
                Assert.Equal("/api/log/insert", path);
                Assert.StartsWith("log=", body);
                var log = JObject.Parse(Uri.UnescapeDataString(body.Substring(4).Replace('+', ' ')));
                var item = log["logItem"].Single();
                Assert.Equal("04010026", (string)item["logType"]);
                var content = JObject.Parse((string)item["content"]);
                Assert.Equal("PDF", (string)content["printerName"]);
                Assert.Equal("5", (string)content["leftMargin"]);
                Assert.Equal("PrintAndSave", (string)content["buttonType"]);
                Assert.Equal("12345678", (string)content["sfqzfphm"]);
                Assert.NotNull(log["device"]);
            }
        }

        static string ExePath()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (d != null && !File.Exists(Path.Combine(d.FullName, "Browser.sln")))
                d = d.Parent;
            Assert.NotNull(d);
            return Path.Combine(d.FullName, "bin", "Printer", "Browser.PrinterControl.exe");
        }
    }
}
