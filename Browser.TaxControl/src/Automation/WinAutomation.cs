using FlaUI.Core;
using FlaUI.Core.Tools;
using FlaUI.UIA3;
using System;
using System.Diagnostics;
using System.IO;

namespace Browser.TaxControl.Automation
{
    /// <summary>
    /// 界面自动化：UIA3 自动化对象和开票软件的启动
    /// </summary>
    public static class WinAutomation
    {
        public static AutomationBase automation = new UIA3Automation();

        /// <summary>
        /// 启动程序并等待其主窗口出现，超时或程序已退出返回 null
        /// </summary>
        /// <param name="exePath">程序路径</param>
        /// <param name="useExeDirectory">以程序所在目录为工作目录</param>
        /// <param name="timeoutSeconds">等待主窗口的秒数</param>
        public static Process Launch(string exePath, bool useExeDirectory, int timeoutSeconds)
        {
            ProcessStartInfo pInfo = new ProcessStartInfo(exePath);
            if (useExeDirectory)
            {
                pInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
            }
            Process process = Process.Start(pInfo);
            var retryResult = Retry.WhileTrue(() =>
            {
                process.Refresh();
                return !process.HasExited && process.MainWindowHandle == IntPtr.Zero;
            }, timeout: TimeSpan.FromSeconds(timeoutSeconds), interval: TimeSpan.FromMilliseconds(200));
            return retryResult.Success && !process.HasExited ? process : null;
        }
    }
}
