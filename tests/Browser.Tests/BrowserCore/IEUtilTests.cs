using System;
using System.IO;
using Browser.BrowserCore.IE;
using Browser.Utils.SysCommon;
using Microsoft.Win32;
using Xunit;

namespace Browser.Tests.BrowserCore
{
    /// <summary>
    /// The IE settings in the current user's registry (emulated by Mono under ~/.mono/registry).
    /// </summary>
    [Collection("ProcessWideState")]
    public class IEUtilTests : IDisposable
    {
        private const string Emulation = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
        private const string Settings = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        private const string Json = @"Software\Classes\MIME\Database\Content Type\application/json";
        private readonly string domain = "etax-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".chinatax.gov.cn";
        private readonly string exeName = Path.GetFileName(ProcessUtil.GetCurExeFileFullName());
        private readonly bool hadSoftware = Registry.CurrentUser.OpenSubKey("Software") != null;
        private readonly bool hadMicrosoft = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft") != null;
        private readonly bool hadClasses = Registry.CurrentUser.OpenSubKey(@"Software\Classes") != null;

        public void Dispose()
        {
            if (!hadSoftware)
            {
                Registry.CurrentUser.DeleteSubKeyTree("Software", false);
                return;
            }
            if (!hadMicrosoft) Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft", false);
            if (!hadClasses) Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes", false);
            if (hadMicrosoft)
            {
                using (var key = Registry.CurrentUser.OpenSubKey(Emulation, true)) key?.DeleteValue(exeName, false);
                using (var key = Registry.CurrentUser.OpenSubKey(Settings, true)) key?.DeleteValue("CertificateRevocation", false);
                Registry.CurrentUser.DeleteSubKeyTree(Settings + @"\ZoneMap\Domains\" + domain, false);
            }
        }

        private static object Read(string key, string name)
        {
            using (var k = Registry.CurrentUser.OpenSubKey(key)) return k?.GetValue(name);
        }

        [Fact]
        public void IESettings_AreWrittenAndReadBack()
        {
            IEUtil.SetWebBrowserFeatures(11);
            IEUtil.SetCertificateVerificationChecked(true);
            IEUtil.AddZoneMapDomains(domain);
            IEUtil.SetIEShowJson(true);

            // SwEnvTestTool reads the IE version back as the value / 1000.
            Assert.Equal(11, (int)Read(Emulation, exeName) / 1000);
            Assert.Equal(1, Read(Settings, "CertificateRevocation"));
            Assert.Equal(2, Read(Settings + @"\ZoneMap\Domains\" + domain, "http"));
            Assert.Equal(2, Read(Settings + @"\ZoneMap\Domains\" + domain, "https"));
            Assert.Equal("{25336920-03F9-11cf-8FD0-00AA00686F13}", Read(Json, "CLSID"));

            IEUtil.SetIEShowJson(false);
            IEUtil.SetCertificateVerificationChecked(false);
            Assert.Null(Read(Json, "CLSID"));
            Assert.Equal(0, Read(Settings, "CertificateRevocation"));
        }
    }
}
