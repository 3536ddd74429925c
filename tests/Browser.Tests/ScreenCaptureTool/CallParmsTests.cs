using System;
using System.Reflection;
using ScreenCaptureTool;
using Xunit;

namespace Browser.Tests.ScreenCaptureTool
{
    // One collection: the classes run one after another (GDI+ under Mono).
    [Collection("ScreenCaptureTool")]
    public class CallParmsTests
    {
        static CallParms Read(string pairs)
        {
            var parms = new CallParms();
            typeof(CallParms).Assembly.GetType("ScreenCaptureTool.Program")
                .GetMethod("ReadCallParms", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { parms, new[] { "CysaliaCall20230206", Uri.EscapeDataString(pairs) } });
            return parms;
        }

        [Fact]
        public void EncodedPairs_SetEachSetting()
        {
            var parms = Read(@"WaterMark=税务 截图&MarkLocation=TopLeft&TimeWaterMark=true&CaptureName=发票&TimeCaptureName=true&CustomSavePath=C:\截图&UsedCustomSavePath=true");

            Assert.Equal("税务 截图", parms.WaterMark);
            Assert.Equal(WaterMarkLocation.TopLeft, parms.MarkLocation);
            Assert.True(parms.TimeWaterMark);
            Assert.Equal("发票", parms.CaptureName);
            Assert.True(parms.TimeCaptureName);
            Assert.Equal(@"C:\截图", parms.CustomSavePath);
            Assert.True(parms.UsedCustomSavePath);
        }

        [Fact]
        public void UnknownName_StopsTheRemainingPairs()
        {
            var parms = Read("CaptureName=a&Unknown=1&WaterMark=b");

            Assert.Equal("a", parms.CaptureName);
            Assert.Null(parms.WaterMark);
        }
    }
}
