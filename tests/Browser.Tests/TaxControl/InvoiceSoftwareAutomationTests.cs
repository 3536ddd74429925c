using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Browser.CYRERIO;
using Browser.TaxControl.Automation;
using Xunit;

namespace Browser.Tests.TaxControl
{
    public class InvoiceSoftwareAutomationTests
    {
        [Theory]
        [InlineData(KprjType.JSP, typeof(AnsionAutomation), "Aisino.Framework.Startup")]
        [InlineData(KprjType.CYRERIO, typeof(BWAutomation), "kp")]
        [InlineData(KprjType.SWUkey, typeof(SWUKAutomation), "UKeyKp")]
        [InlineData(KprjType.SKPNEW, typeof(NewBWAutomation), "newskkp")]
        public void GetAutomation_PicksTheProgramOfTheType(KprjType kprjType, Type expected, string exeName)
        {
            var automation = InvoiceSoftwareAutomation.GetAutomation(kprjType);

            Assert.IsType(expected, automation);
            Assert.Equal(exeName, automation.exeName);
        }

        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "kprj-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void Login_WhenTheProgramIsAlreadyRunning_Returns60001()
        {
            string dir = TempDir();
            string kp = Path.Combine(dir, "kp");
            File.Copy("/bin/sleep", kp);
            Process running = Process.Start(kp, "30");
            try
            {
                for (int i = 0; i < 100 && Process.GetProcessesByName("kp").Length == 0; i++)
                {
                    Thread.Sleep(50);
                }
                var result = new BWAutomation().Login(kp, new TaxBoxBase());

                Assert.Equal(-60001, result.Code);
            }
            finally
            {
                running.Kill();
                running.WaitForExit();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Login_WhenNoWindowAppears_ReturnsStartTimeout()
        {
            // A program that runs without a window: a script that becomes a sleep named UKeyKp.
            string dir = TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            File.Copy("/bin/sleep", Path.Combine(dir, "bin", "UKeyKp"));
            string exe = Path.Combine(dir, "UKeyKp");
            File.WriteAllText(exe, "#!/bin/sh\nexec \"$(dirname \"$0\")/bin/UKeyKp\" 30\n");
            Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
            try
            {
                var result = new SWUKAutomation().Login(exe, new TaxBoxBase());

                Assert.Equal(-60006, result.Code);
            }
            finally
            {
                foreach (var p in Process.GetProcessesByName("UKeyKp"))
                {
                    p.Kill();
                    p.WaitForExit();
                }
                Directory.Delete(dir, true);
            }
        }
    }
}
