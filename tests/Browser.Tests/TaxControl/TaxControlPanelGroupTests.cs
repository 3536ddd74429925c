using System.Collections.Generic;
using Browser.CYRERIO;
using Browser.Tax;
using Xunit;

namespace Browser.Tests.TaxControl
{
    public class TaxControlPanelGroupTests
    {
        [Fact]
        public void WithNoDevicePlugged_ListsNoTaxBox()
        {
            var group = TaxControlPanelGroup.Instance;

            Assert.Equal(-60002, group.CheckDevice().Code);
            var all = group.CheckAllTaxBoxState(true);
            Assert.Equal(0, all.Code);
            Assert.Empty((List<TaxBox>)all.Data);
            Assert.Equal(-60005, group.CurrentTaxBox().Code);
        }

        [Theory]
        [InlineData("0", -60004)]
        [InlineData("9", -60001)]
        public void OpenKPRJ_RefusesAMissingOrUnknownInvoicingProgram(string taxboxType, int expected)
        {
            var result = TaxControlPanelGroup.Instance.OpenKPRJ(new TaxBox { TaxboxType = taxboxType });

            Assert.Equal(expected, result.Code);
        }
    }
}
