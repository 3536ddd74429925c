using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Browser.CYRERIO;
using Xunit;

namespace Browser.Tests.TaxControl
{
    /// <summary>
    /// A listener on 127.0.0.1 stands in the local tax client's place (ChinaTaxClientApi.ClientBaseUrl).
    /// </summary>
    public class TaxControlAPITests
    {
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Answers /api/readCertInfo: field 71 is the taxpayer id, 27 the name; every reply carries code.
        /// </summary>
        private static T WithClient<T>(int code, Func<T> call)
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var thread = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    string certInfo = body.Contains("certInfoNo=71") ? "91310000MA1K000000" : "上海测试有限公司";
                    string json = ctx.Request.Url.AbsolutePath == "/api/readCertInfo"
                        ? "{\"code\":" + code + ",\"msg\":\"\",\"certInfo\":\"" + certInfo + "\"}"
                        : "{\"code\":404,\"msg\":\"\"}";
                    byte[] bytes = Encoding.UTF8.GetBytes(json);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true };
            thread.Start();
            string old = ChinaTaxClientApi.ClientBaseUrl;
            ChinaTaxClientApi.ClientBaseUrl = "http://127.0.0.1:" + port;
            try
            {
                return call();
            }
            finally
            {
                ChinaTaxClientApi.ClientBaseUrl = old;
                listener.Close();
            }
        }

        [Fact]
        public void GetTaxBoxNsrMC1_ReadsTaxpayerIdAndNameFromTheClient()
        {
            var taxBox = new TaxBox();

            Assert.Equal(0, WithClient(0, () => TaxControlAPI.GetTaxBoxNsrMC1(taxBox)));
            Assert.Equal("91310000MA1K000000", taxBox.Nsrsbh);
            Assert.Equal("上海测试有限公司", taxBox.NsrName);
        }

        [Theory]
        [InlineData(167, -1)]
        [InlineData(5, -2)]
        public void GetTaxBoxNsrMC1_MapsClientCodes(int clientCode, int expected)
        {
            Assert.Equal(expected, WithClient(clientCode, () => TaxControlAPI.GetTaxBoxNsrMC1(new TaxBox())));
        }

        [Fact]
        public void GetTaxBoxNsrMC_WithoutClient_ReturnsMinus3()
        {
            string old = ChinaTaxClientApi.ClientBaseUrl;
            ChinaTaxClientApi.ClientBaseUrl = "http://127.0.0.1:" + FreePort();
            try
            {
                Assert.Equal(-3, TaxControlAPI.GetTaxBoxNsrMC(new TaxBox()));
            }
            finally
            {
                ChinaTaxClientApi.ClientBaseUrl = old;
            }
        }
    }
}
