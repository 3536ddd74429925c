using System;
using Browser.CYRERIO;
using Xunit;

namespace Browser.Tests.TaxControl
{
    /// <summary>
    /// A listener on 127.0.0.1 stands in the local tax client's place (ChinaTaxClientApi.ClientBaseUrl).
    /// </summary>
    public class TaxControlAPITests
    {
        /// <summary>
        /// Answers /api/readCertInfo: field 71 is the taxpayer id, 27 the name; every reply carries code.
        /// </summary>
        private static T WithClient<T>(int code, Func<T> call)
        {
            var client = new LoopbackServer((path, body) => path == "/api/readCertInfo"
                ? "{\"code\":" + code + ",\"msg\":\"\",\"certInfo\":\"" + (body.Contains("certInfoNo=71") ? "91310000MA1K000000" : "上海测试有限公司") + "\"}"
                : "{\"code\":404,\"msg\":\"\"}");
            string old = ChinaTaxClientApi.ClientBaseUrl;
            ChinaTaxClientApi.ClientBaseUrl = "http://127.0.0.1:" + client.Port;
            try
            {
                return call();
            }
            finally
            {
                ChinaTaxClientApi.ClientBaseUrl = old;
                client.Dispose();
            }
        }

        [Theory]
        [InlineData(0, 0, "91310000MA1K000000", "上海测试有限公司")]
        [InlineData(167, -1, "", "")]
        [InlineData(5, -2, "", "")]
        public void GetTaxBoxNsrMC1_ReadsTaxpayerIdAndNameFromTheClient_OrMapsItsCode(int clientCode, int expected, string nsrsbh, string name)
        {
            var taxBox = new TaxBox();

            Assert.Equal(expected, WithClient(clientCode, () => TaxControlAPI.GetTaxBoxNsrMC1(taxBox)));
            Assert.Equal(nsrsbh, taxBox.Nsrsbh);
            Assert.Equal(name, taxBox.NsrName);
        }

        [Fact]
        public void GetTaxBoxNsrMC_WithoutClient_ReturnsMinus3()
        {
            string old = ChinaTaxClientApi.ClientBaseUrl;
            ChinaTaxClientApi.ClientBaseUrl = "http://127.0.0.1:" + Loopback.FreePort();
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
