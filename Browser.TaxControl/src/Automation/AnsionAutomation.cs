using Browser.CYRERIO;
using Browser.TaxControl.InvoiceExtract;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using FlaUI.Core;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Input;
using System;

namespace Browser.TaxControl.Automation
{
    /// <summary>
    /// 安信开票软件
    /// </summary>
    public class AnsionAutomation: InvoiceSoftwareAutomation
    {
        /// <summary>
        /// exeName is the process name checked before launch, so a running instance blocks a new
        /// login.
        /// </summary>
        public AnsionAutomation():base()
        {
            exeName = "Aisino.Framework.Startup";
            softName = "增值税发票税控开票软件（金税盘版）";
        }

        /// <summary>
        /// 安信登录
        /// </summary>
        /// <param name="path"></param>
        /// <param name="taxBoxBase"></param>
        /// <returns></returns>
        public override BaseResult Login(string path, TaxBoxBase taxBoxBase)
        {
            BaseResult result = CustomError.Success;

            if (ProcessUtil.Exist(exeName))
            {
                result = new BaseResult { Code = -60001, Msg = softName + "正在运行中..." };
                LogManager.WriteLogEx(LOGLEVEL.INFO, result.Msg);
                return result;
            }

            // Launch waits up to 10 seconds; a null result means the process window never
            // appeared.
            if (WinAutomation.Launch(path, true, 10) == null)
            {
                return CustomError.SK_ProcessStartTimeout;
            }

            Wait.UntilInputIsProcessed(TimeSpan.FromSeconds(3));

            LogManager.WriteLogEx(LOGLEVEL.INFO, "启动开票软件" + softName + "完成...");

            // Searched twice at 15 seconds each; if both attempts fail, loginWindow is null and
            // an error result is returned.
            AutomationElement loginWindow = RPAWait.WaitWindow(WinAutomation.automation.GetDesktop(), "LoginForm", "税控发票开票软件", 15, 100);
            if (loginWindow == null)
            {
                loginWindow = RPAWait.WaitWindow(WinAutomation.automation.GetDesktop(), "LoginForm", "税控发票开票软件", 15, 100);
            }
            if (loginWindow == null)
            {
                return CustomError.SK_ProcessStartTimeout;
            }

            // The XPath indexes depend on the exact control layout of the login form: Edit[2]
            // takes the PIN, Edit[1] the certificate value.
            var ukPinEdit = loginWindow.FindFirstByXPath("/Pane/Pane[1]/Pane/Pane[2]/Edit[2]").AsTextBox();
            var certEdit = loginWindow.FindFirstByXPath("/Pane/Pane[1]/Pane/Pane[2]/Edit[1]").AsTextBox();
            var confirmBtn = loginWindow.FindFirstByXPath("/Pane/Pane[1]/Pane/Pane[2]/Button[2]").AsButton();
            ukPinEdit.Text = taxBoxBase.Pwd;
            certEdit.Text = taxBoxBase.Cert;
            // Input has to settle before confirming, otherwise the button may submit empty fields.
            Wait.UntilInputIsProcessed();
            confirmBtn.Invoke();

            Wait.UntilInputIsProcessed(TimeSpan.FromSeconds(2));

            LogManager.WriteLogEx(LOGLEVEL.INFO, "登录界面输入完成...");

            return result;
        }

        public override BaseResult LoginAndJumpKPPage(string path, TaxBoxBase taxBoxBase)
        {
            BaseResult result = Login(path, taxBoxBase);
            // Any non-zero code, including the already-running case, stops before the menu
            // navigation.
            if (result.Code != 0)
            {
                return result;
            }

            var window = RPAWait.WaitWindow(WinAutomation.automation.GetDesktop(), "MDIMainForm", "增值税发票税控开票软件（金税盘版）", 15, 100);
            if (window == null)
            {
                return CustomError.SK_ProcessStartTimeout;
            }
            // 选择发票卷
            window.FindFirstByXPath("/ToolBar/Button[2]").AsMenuItem().Invoke();
            Wait.UntilInputIsProcessed();

            window.FindFirstByXPath("/MenuBar/MenuItem[2]").AsMenuItem().Invoke();
            Wait.UntilInputIsProcessed();

            window.FindFirstByXPath("/MenuBar/MenuItem[2]/MenuItem[1]").AsMenuItem().Invoke();//普通发票
            Wait.UntilInputIsProcessed();
            window.FindFirstByXPath("/MenuBar/MenuItem[2]/MenuItem[1]/MenuItem[1]").AsMenuItem().Invoke();//普通发票填开
            Wait.UntilInputIsProcessed();

            LogManager.WriteLogEx(LOGLEVEL.INFO, "菜单栏选择【普通发票填开】");

            var window2 = RPAWait.WaitWindow(window, "JSFPJSelect", "发票卷选择", 15, 100);
            if (window2 == null)
            {
                return CustomError.SK_ProcessStartTimeout;
            }

            //查询票种列表中的数量，为1则可以选择，大于1则不选中
            var dgv = window2.FindFirstByXPath("/Pane/Pane/Table").AsDataGridView();

            var rows = dgv.Rows;

            var column_val = new System.Collections.Generic.List<string>();
            foreach (var row in rows)
            {
                AutomationProperty<string> name = row.Patterns.Value.Pattern.Value;
                column_val.Add(name);
            }

            // The rows are only counted; with more than two rows the method still returns success,
            // with only the message set.
            if (column_val.Count > 2)
            {
                result.Msg = "票种列表大于一条，不选择...";
                LogManager.WriteLogEx(LOGLEVEL.INFO, result.Msg);
                return result;
            }
            //选择用户发票
            window2.FindFirstByXPath("/Pane/ToolBar/Button[2]").AsButton().Invoke();
            LogManager.WriteLogEx(LOGLEVEL.INFO, "发票卷选择完成...");

            //然后再选择票种确认
            var window3 = RPAWait.WaitWindow(window, "StartConfirmForm", "发票号码确认", 15, 100);
            if (window3 == null)
            {
                return CustomError.SK_ProcessStartTimeout;
            }
            var btnkpqr = window3.FindFirstDescendant("but_ok").AsButton();
            btnkpqr.Invoke();
            LogManager.WriteLogEx(LOGLEVEL.INFO, "发票号码确认完成，结束登录...");
            return result;
        }
    }
}
