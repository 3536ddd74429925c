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
    /// 税务UKey开票软件
    /// </summary>
    public class SWUKAutomation : InvoiceSoftwareAutomation
    {
        public SWUKAutomation() : base()
        {
            exeName = "UKeyKp";
            softName = "增值税发票开票软件（税务UKey版）";
        }

        /// <summary>
        /// Only checks for a running instance and launches the program; no login input is sent, so
        /// success means started, not logged in.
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

            return result;
        }

        public override BaseResult LoginAndJumpKPPage(string path, TaxBoxBase taxBoxBase)
        {
            return Login(path, taxBoxBase);
        }
    }
}
