using System;
using System.IO;
using System.Xml;
using Browser.CA;
using Browser.CA.ShangHai;
using Xunit;

namespace Browser.Tests.CA
{
    public class CAUtilityTests
    {
        [Theory]
        [InlineData(null, CALoadType.USB)]
        [InlineData("", CALoadType.USB)]
        [InlineData("ia", CALoadType.IA)]
        [InlineData("Test", CALoadType.Test)]
        [InlineData("unknown", CALoadType.USB)]
        public void GetCALoadType_ParsesIgnoringCaseAndFallsBackToUSB(string text, CALoadType expected)
        {
            Assert.Equal(expected, CAUtility.GetCALoadType(text));
        }

        [Fact]
        public void LoadCA_CopiesStaticKeyWithItsCertAndPassesOtherTypesThrough()
        {
            string root = Path.Combine(Path.GetTempPath(), "ca-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "src");
            string work = Path.Combine(root, "work");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(work);
            try
            {
                string key = Path.Combine(source, "user.key");
                File.WriteAllText(key, "key");
                Assert.Throws<Exception>(() => CAUtility.LoadCA(CALoadType.StaticLoad, key, work));

                File.WriteAllText(Path.Combine(source, CAUtility.UserCertFileName), "cert");
                Assert.Equal("user.key", CAUtility.LoadCA(CALoadType.StaticLoad, key, work));
                Assert.Equal("key", File.ReadAllText(Path.Combine(work, "user.key")));
                Assert.Equal("cert", File.ReadAllText(Path.Combine(work, CAUtility.UserCertFileName)));

                Assert.Equal(CAUtility.USBKeyFile, CAUtility.LoadCA(CALoadType.USB, key, work));
                Assert.Equal(key, CAUtility.LoadCA(CALoadType.Test, key, work));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Theory]
        [InlineData("01234567", "1234567", true)]
        [InlineData("1234567", "01234567", true)]
        [InlineData("12345678", "2345678", false)]
        [InlineData("0123456", "123456", false)]
        public void CompareID_DropsTheLeadingZeroOfEightDigitIDs(string id1, string id2, bool expected)
        {
            Assert.Equal(expected, CAUtility.CompareID(id1, id2));
        }

        [Fact]
        public void CAInfo_ReadsIDFromXLH()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<CAS><CA><XLH>0012345</XLH></CA><CA><MC>x</MC></CA></CAS>");

            Assert.Equal("0012345", CAInfo.Deserialize(doc.DocumentElement.ChildNodes[0]).ID);
            Assert.Null(CAInfo.Deserialize(doc.DocumentElement.ChildNodes[1]).ID);
            Assert.Null(CAInfo.Deserialize(null));
        }

        [Fact]
        public void IAErrorMessage_ComesFromTheEmbeddedTable()
        {
            Assert.Equal("打开设备失败-未插USBKEY", IA.GetErrorMessage(167));
            Assert.Equal("", IA.GetErrorMessage(-5));
        }
    }
}
