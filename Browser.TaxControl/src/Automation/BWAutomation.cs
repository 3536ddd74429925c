using Browser.CYRERIO;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using FlaUI.Core.Input;
using System;
using System.Diagnostics;
using System.IO;

namespace Browser.TaxControl.Automation
{
    /// <summary>
    /// 百旺开票软件
    /// </summary>
    public class BWAutomation : InvoiceSoftwareAutomation
    {
        public BWAutomation():base()
        {
            exeName = "kp";
            softName = "增值税发票税控开票软件(税控盘版)";
        }

        /// <summary>
        /// Same running check and launch as the other programs; the login is confirmed by a raw
        /// window message rather than through UI Automation.
        /// </summary>
        public override BaseResult Login(string path, TaxBoxBase taxBoxBase)
        {
            BaseResult result = CustomError.Success;

            if (ProcessUtil.Exist(exeName))
            {
                result = new BaseResult { Code = -60001, Msg = softName + "正在运行中..." };
                LogManager.WriteLogEx(LOGLEVEL.INFO, result.Msg);
                return result;
            }
            var pInfo = new ProcessStartInfo(path);
            pInfo.WorkingDirectory = Path.GetDirectoryName(path);
            if (WinAutomation.Launch(path, true, 10) == null)
            {
                return CustomError.SK_ProcessStartTimeout;
            }

            Wait.UntilInputIsProcessed(TimeSpan.FromSeconds(3));

            LogManager.WriteLogEx(LOGLEVEL.INFO, "启动开票软件完成...");


            // The login dialog is found by exact window title, tried twice for up to 15 seconds
            // each.
            IntPtr hwnd = RPAWait.WaitDesktopWidow("LoginDlg", 15, 100);
            if (hwnd == IntPtr.Zero)
            {
                hwnd = RPAWait.WaitDesktopWidow("LoginDlg", 15, 100);
            }
            if (hwnd != IntPtr.Zero)
            {

                Wait.UntilInputIsProcessed(TimeSpan.FromSeconds(1));

                // The click point is packed into lParam: y in the high word, x in the low word.
                int wParam = 0;
                int lParam = 0x00100053;

                var wf = WindowFinder.Find(hwnd);
                // The target is reached by position: the first grandchild, then six siblings after
                // it. Any change to the dialog's control order changes which control is clicked.
                IntPtr hChild = wf.Child().Child().Next().Next().Next().Next().Next().Next().Result;
                SystemAPIUtil.PostClick(hChild, wParam, lParam);
            }
            else
            {
                // Only this path reports a failure; the click result itself is never checked.
                result = new BaseResult { Code = -60001, Msg = softName + "未找到..." };
            }
            return result;
        }

        public override BaseResult LoginAndJumpKPPage(string path, TaxBoxBase taxBoxBase)
        {
            return Login(path, taxBoxBase);
        }
    }
}
