using Browser.Utils.SysCommon;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Conditions;
using FlaUI.Core.Input;
using FlaUI.Core.Tools;
using System;
using System.Diagnostics;
using System.IO;

namespace Browser.TaxControl.Automation
{
    /// <summary>
    /// 业务元组判断
    /// </summary>
    public static class RPAWait
    {
        /// <summary>
        /// Returns the first matching process, or null after the timeout; an executable path or a
        /// name with an extension both work, because the extension is stripped.
        /// </summary>
        public static Process WaitProcess(string processName, int timeoutSeconds = 10, int intervalMilliseconds = 500)
        {
            var retryResult = Retry.WhileNull(() =>
            {
                var processList = FindProcess(processName);
                if (processList != null && processList.Length > 0)
                {
                    return processList[0];
                }
                else
                {
                    return null;
                }
            }, timeout: TimeSpan.FromSeconds(timeoutSeconds), interval: TimeSpan.FromMilliseconds(intervalMilliseconds));
            return retryResult.Result;
        }
        public static Window WaitWindow(AutomationElement _rootElement, string automationId, string name, int timeoutSeconds = 10, int intervalMilliseconds = 100)
        {
            // AsWindow is called on the result directly, so it relies on the element being found
            // before the timeout.
            return WaitElement2(_rootElement, automationId, name, timeoutSeconds, intervalMilliseconds).AsWindow();
        }
        public static AutomationElement WaitElement(AutomationElement _rootElement, string automationId, string name, int timeoutSeconds = 10, int intervalMilliseconds = 100)
        {
            return Retry.Find(() =>
            {
                //自动化要求系统完成输入事件的处理并更新其图形用户界面。
                Wait.UntilInputIsProcessed();

                var el11 = _rootElement.FindAllChildren();
                for (int i11 = 0; i11 < el11.Length; i11++)
                {
                    try
                    {
                        var elm = el11[i11];
                        // Needs an exact automation id and a name that contains the given text; if
                        // either argument is empty, nothing ever matches and the search runs until
                        // the timeout.
                        if (elm.AutomationId != null && elm.Name != null && !string.IsNullOrEmpty(automationId) && elm.AutomationId == automationId && !string.IsNullOrEmpty(name) && elm.Name.Contains(name))
                        {
                            return elm;
                        }
                    }
                    catch
                    {
                        // Elements that vanish or throw while being read are skipped, so the scan
                        // can continue.
                        continue;
                    }
                }
                return null;
            }, new RetrySettings()
            {
                Timeout = TimeSpan.FromSeconds(timeoutSeconds),
                Interval = TimeSpan.FromMilliseconds(intervalMilliseconds)
            });
        }
        /// <summary>
        /// When an automation id is given, only the id is matched and name is ignored; otherwise it
        /// matches on name alone. Only direct children of the root are searched.
        /// </summary>
        public static AutomationElement WaitElement2(AutomationElement _rootElement, string automationId, string name, int timeoutSeconds = 10, int intervalMilliseconds = 100)
        {
            if (!automationId.IsEmpty())
            {
                return Retry.WhileNull(() => _rootElement.FindFirstChild(cf => cf.ByAutomationId(automationId)),
                timeout: TimeSpan.FromSeconds(timeoutSeconds), interval: TimeSpan.FromMilliseconds(intervalMilliseconds)).Result;
            }
            else
            {
                return Retry.WhileNull(() => _rootElement.FindFirstChild(cf => cf.ByName(name)),
                timeout: TimeSpan.FromSeconds(timeoutSeconds), interval: TimeSpan.FromMilliseconds(intervalMilliseconds)).Result;
            }
        }
        /// <summary>
        /// 等待指定标题的桌面元素（百旺开票软件）
        /// </summary>
        /// <param name="title"></param>
        /// <param name="timeoutSeconds"></param>
        /// <param name="intervalMilliseconds"></param>
        /// <returns></returns>
        public static IntPtr WaitDesktopWidow(string title, int timeoutSeconds = 10, int intervalMilliseconds = 100)
        {
            var hwnd = IntPtr.Zero;
            // The retry keeps going while the handle is zero; the last handle seen, or
            // IntPtr.Zero, is returned.
            RetryResult<bool> retryResult = Retry.WhileTrue(() =>
            {
                hwnd = SystemAPIUtil.FindDesktopWidows(title);
                return hwnd == IntPtr.Zero;
            }, timeout: TimeSpan.FromSeconds(timeoutSeconds), interval: TimeSpan.FromMilliseconds(intervalMilliseconds));
            return hwnd;
        }
        #region Common
        private static Process[] FindProcess(string executable)
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(executable));
        }
        #endregion
    }
}
