using System.Collections.Generic;
using SwEnvTestTool.Models;
using Xunit;

namespace Browser.Tests.SwEnvTestTool
{
    /// <summary>
    /// The region table the network check and the IE trusted-site check look the IP's area up in.
    /// </summary>
    public class EtaxUrlTableTests
    {
        [Theory]
        [InlineData("11010000", FpdkAreaType.北京市)]
        [InlineData("110000", FpdkAreaType.北京市)]
        // Listed cities win over their province, whose row comes first in the table.
        [InlineData("44030000", FpdkAreaType.深圳市)]
        [InlineData("21020000", FpdkAreaType.大连市)]
        [InlineData("37020000", FpdkAreaType.青岛市)]
        // Any other code goes by its first three digits.
        [InlineData("44010000", FpdkAreaType.广东省)]
        [InlineData("37050000", FpdkAreaType.山东省)]
        [InlineData("99000000", FpdkAreaType.unKnow)]
        [InlineData("12", FpdkAreaType.unKnow)]
        [InlineData("", FpdkAreaType.unKnow)]
        [InlineData(null, FpdkAreaType.unKnow)]
        public void ToFpdkAreaType_MapsAreaCodeToRegion(string code, FpdkAreaType expected)
        {
            Assert.Equal(expected, EtaxUrlTable.ToFpdkAreaType(code));
        }

        [Fact]
        public void GetTaxUrls_GivesHomeSbwbAndFpdkOfTheRegion()
        {
            Assert.Equal(new List<string>
                {
                    "https://etax.guangdong.chinatax.gov.cn/xxmh/html/index_login.html",
                    "https://sbwb.guangdong.chinatax.gov.cn/sbf/index/mainPage",
                    "https://fpdk.guangdong.chinatax.gov.cn/"
                },
                EtaxUrlTable.GetTaxUrls(FpdkAreaType.广东省));
            Assert.Equal(new List<string>
                {
                    "https://etax.shenzhen.chinatax.gov.cn/bszm-web/apps/views/companyPage/desktopTax.html",
                    null,
                    "https://fpdk.shenzhen.chinatax.gov.cn/"
                },
                EtaxUrlTable.GetTaxUrls(FpdkAreaType.深圳市));
        }
    }
}
