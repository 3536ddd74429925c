using System.Text;
using TechnologyLibrary.Encrypt;
using Xunit;

namespace Browser.Tests.TechnologyLibrary
{
    public class EncryptTests
    {
        [Fact]
        public void MD5Encrypt16_IsTheMiddleOfTheFullDigest()
        {
            // MD5("abc") = 900150983cd24fb0d6963f7d28e17f72
            Assert.Equal("3cd24fb0d6963f7d", EncryptUtil.MD5Encrypt16("abc", new UTF8Encoding()));
        }

        [Fact]
        public void ToSimpleBase64_ShiftsLettersOnly()
        {
            // base64("hi") = "aGk=", each letter shifted by 13.
            Assert.Equal("nTx=", "hi".ToSimpleBase64(13));
        }
    }
}
