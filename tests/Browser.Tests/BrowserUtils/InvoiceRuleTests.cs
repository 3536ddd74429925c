using System;
using Browser.Utils.Business;
using Xunit;

namespace Browser.Tests.BrowserUtils
{
    public class InvoiceRuleTests
    {
        [Theory]
        [InlineData("差额征税：1234.5元", "1234.5")]
        [InlineData("备注 差额征收:-12.50。", "-12.50")]
        [InlineData("扣除额：300，其他", "300")]
        [InlineData("差额征税1000", "")]
        [InlineData("普通备注", "")]
        [InlineData(null, "")]
        public void GetCeZsJe_TakesTheNumberAfterTheMarker(string digest, string expected)
        {
            Assert.Equal(expected, CeZsUtil.GetCeZsJe(digest));
        }

        [Theory]
        [InlineData("上海市税务局", "913100000000000000", "", true)]
        [InlineData("甲公司", "12345678dk12345", "", true)]
        [InlineData("甲公司", "913100000000000000", "由税务机关代开", true)]
        [InlineData("甲公司", "913100000000000000", "普通", false)]
        [InlineData(null, "913100000000000000", "", false)]
        public void IsDk_RecognisesAgentIssuedInvoices(string xfmc, string xfsh, string digest, bool expected)
        {
            Assert.Equal(expected, DkFpUtil.IsDk(xfmc, xfsh, digest));
        }

        [Theory]
        [InlineData("代开企业名称:上海甲公司乙 开户银行：某行", "上海甲公司")]
        [InlineData("代开企业名称：乙经营部丙", "乙经营部")]
        [InlineData("无名称", "税务局")]
        public void GetDKXfmc_ReadsTheCompanyNameFromTheDigest(string digest, string expected)
        {
            Assert.Equal(expected, DkFpUtil.GetDKXfmc("税务局", digest));
        }

        [Fact]
        public void PersonalAgentInvoice_ReadsNameAndId()
        {
            Assert.Equal("张三", DkFpUtil.GetGrDKXfmc("税务局", "代开 姓名：张三电话123"));
            Assert.Equal("李四", DkFpUtil.GetGrDKXfmc("税务局", "代开 姓名：李四" + Environment.NewLine + "备注"));
            Assert.Equal("11010119900101123X", DkFpUtil.GetGrDKXfzh("x", "身份证号：11010119900101123X 电话"));
            Assert.Equal("x", DkFpUtil.GetGrDKXfzh("x", "身份证号：123"));
        }

        [Theory]
        [InlineData("税号:91310000MA1FL0XX12 地址", "91310000MA1FL0XX12")]
        [InlineData("91310000MA1FL0XX12 税号", "xfzh0")]
        [InlineData("", "xfzh0")]
        public void GetDKXfzh_TakesTheIdAfterTheLabel(string digest, string expected)
        {
            Assert.Equal(expected, DkFpUtil.GetDKXfzh("xfzh0", digest));
        }

        [Theory]
        [InlineData("1", "原价合计", true)]
        [InlineData("1", "小计", false)]
        [InlineData("1", "详见清单(正数发票)", false)]
        [InlineData("0", "小计", true)]
        [InlineData("0", "详见销货清单", true)]
        [InlineData("0", "*办公用品*合计", false)]
        [InlineData("2", "合计", false)]
        [InlineData("0", null, false)]
        public void IsMxXjqd_SkipsSummaryLinesByDirection(string jxx, string hwmc, bool expected)
        {
            Assert.Equal(expected, MxxjxxUtil.IsMxXjqd(jxx, hwmc, "dm", "hm"));
        }

        [Theory]
        [InlineData("[{je:'50',se:'6.5'},{je:'50',se:'6.5'}]", true, 113)]
        [InlineData("[{je:'100',se:'13'},{je:'100',se:'13'},{je:'',se:'1'}]", true, 226)]
        [InlineData("[{je:'50',se:'6.5'}]", false, 56.5)]
        [InlineData("not json", false, 0)]
        public void IsMxEqualJshj_ComparesDetailSumWithTotal(string mx, bool expected, double detail)
        {
            Assert.Equal(expected, MxxjxxUtil.IsMxEqualJshj("100", "13", mx, out var sjhj, out var detailSum));
            Assert.Equal(113m, sjhj);
            Assert.Equal((decimal)detail, detailSum);
        }

        [Theory]
        [InlineData("100", "13", "0", 0, true)]
        [InlineData("", "13", "0", 0, false)]
        [InlineData("100", "13", "0", 1, false)]
        [InlineData("100", "13", "1", 0, false)]
        public void IsMxEmpty_NeedsTotalsNormalStatusAndNoLines(string jehj, string sehj, string zfzt, int count, bool expected)
        {
            Assert.Equal(expected, MxxjxxUtil.IsMxEmpty(jehj, sehj, zfzt, count));
        }
    }
}
