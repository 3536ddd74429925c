/*
 * Static helpers used by the browser's business flows. One sends a phone-number unlock request for
 * customers in one area. Another makes sure the working tab's browser engine matches the area's
 * preferred engine, then resets that tab to the blank page. The other two send crash details and
 * menu-click records to the server. The tab check relies on the shared Chrome-availability flag
 * and on the UI dispatchers. The crash report measures its elapsed-minutes field from
 * LoginStartTime.
 */
using Browser.BrowserCore;
using Browser.BrowserUI;
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Tabs;
using Browser.Models;
using Browser.Models.Convert;
using Browser.Models.Models;
using Browser.SapApi;
using Browser.TaxCommon.Controls;
using Browser.Utils;
using Browser.Utils.AssemblyEx;
using Browser.Utils.Extensions;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Models;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static Browser.BrowserUI.Helpers.TabControlsManager;
using Browser.Models.ApiModels;

namespace Browser.TaxCommon
{
    [ActionExtension("扩展组件", "财税浏览器公共业务类", "执行浏览器公共业务", null)]
    public class CommonManager
    {
        public static RememberContent RememberContent;

        public static DateTime LoginStartTime { get; set; }
        private static bool notFirstLogin = false;
        /// <summary>
        /// 切换登录界面方法，用于客户端设置后，激活客户端的登录界面,返回是否继续往下走，区分不同的客户端
        /// </summary>
        public static Func<Thread, FpdkAreaType, bool> ShowLoginUI;
        /// <summary>
        /// 解锁手机号安全验证
        /// </summary>
        public static void UnLockSjhm(InfraCustomerVO info, FpdkAreaType area)
        {
            // Every exception is swallowed, so a failed unlock never interrupts the caller's flow.
            try
            {
                if (info == null)
                {
                    return;
                }
                // Only the 扬州 area is handled, and only when the account list and its first
                // entry's phone number are non-empty; later entries are ignored.
                if (area == FpdkAreaType.扬州 && !info.cspKhDsfXtzhList.IsEmpty() && !info.cspKhDsfXtzhList.First().sjhm.IsEmpty())
                {
                    LogManager.WriteLogEx(LOGLEVEL.Info, area.ToString() + "地区 : 手机号解锁：" + info.cspKhDsfXtzhList.First().sjhm);
                    // The region code passed to the unlock call is the area's converted code with
                    // "00" appended.
                    DzswjLogin.UnLock(CallBrowserType.通知解锁, info.cspKhDsfXtzhList.First().sjhm, EnityConvert.TypeToAreaCode(area) + "00");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 检查业务执行区域的浏览器类型，必要时新建Tab或切换内核，并导航到空白页
        /// </summary>
        /// <param name="needNewBrowser">0正常判断；1强制新建新Tab;-1强制在当前Tab导航</param>
        public static TabView CheckBrowserType(TabView tabView, FpdkAreaType customerArea, CysaliaBrowserType curBrowser, out bool canContinue, int needNewBrowser = 0, bool closeOldBrowser = false)
        {
            // canContinue stays true unless Chrome is preferred but unusable; in that case the tab
            // is returned unchanged, which can be null.
            canContinue = true;
            string url = tabView?.BaseBrowser?.LocationURL;
            // A new tab is made when there is no tab, or when needNewBrowser is 1. One is also
            // made when the current page is a non-blank URL outside the tax domain and the caller
            // has not forced reuse with -1. For example, an off-site URL with needNewBrowser 0
            // gets a new tab, while the same URL with -1 keeps the current tab.
            if (tabView == null || ((!url.IsEmpty()) && url != FBaseBrowser.Empty_URL && !url.Contains(".chinatax.gov.cn") && needNewBrowser != -1) || needNewBrowser == 1)
            {
                //检查是否可以启用Chrome环境
                if (curBrowser == CysaliaBrowserType.Chrome && !BrowserData.CanUseChrome)
                {
                    canContinue = false;
                    string err = string.Format("当前区域({0})优先Chrome浏览器，但Chrome环境未安装或不完整，请先手动切换浏览器模式安装环境！", customerArea);
                    LogManager.WriteLogEx(LOGLEVEL.Info, err);
                    BrowserData.ActiveMainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ResultMsg.Show(err, 5000, MessageType.错误提示);
                    }));
                    return tabView;
                }
                // Generated tabs are closed only on request and only when an old tab exists, on
                // that tab's own UI thread.
                if (closeOldBrowser && tabView != null)
                {
                    tabView.Dispatcher.Invoke(new Action(() =>
                    {
                        BrowserData.ActiveMainWindow.CloseTabsByTabContent(CloseTabType.GeneratedTabs, tabView);
                    }));
                }
                // The new tab is created with the requested engine, so the engine check below
                // normally passes for it.
                tabView = TabControlsManager.CreateNewTabView(curBrowser);
            }
            // A reused tab may still run a different engine, so it is switched in place rather
            // than replaced.
            if (curBrowser != tabView.WebViewContainer.BaseBrowser.BrowserType)
            {//检查是否可以启用Chrome环境
                if (curBrowser == CysaliaBrowserType.Chrome && !BrowserData.CanUseChrome)
                {
                    canContinue = false;
                    string err = string.Format("当前区域({0})优先Chrome浏览器，但Chrome环境未安装或不完整，请先手动切换浏览器模式安装环境！", customerArea);
                    LogManager.WriteLogEx(LOGLEVEL.Info, err);
                    BrowserData.ActiveMainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ResultMsg.Show(err, 5000, MessageType.错误提示);
                    }));
                    return tabView;
                }
                // Invoke is synchronous, so the engine change finishes before the navigation below
                // uses BaseBrowser.
                tabView.Dispatcher.Invoke(new Action(() =>
                {
                    tabView.ChangeBrowser(true);
                }));
            }

            // Every path that reaches here leaves the tab on the blank page, giving the caller's
            // business flow a known starting point.
            tabView.WebViewContainer.BaseBrowser.Navigate(FBaseBrowser.Empty_URL);

            LogManager.WriteLogEx(LOGLEVEL.Info, "最终选定内核类型为：" + tabView.WebViewContainer.BaseBrowser.BrowserType.ToString());
            return tabView;
        }

        /// <summary>
        /// 写报错日志到服务器
        /// </summary>
        public static void WriteCrashLogToServer(Exception ex, string flag, string browserName, string nsrsbh = "", string prov = "", string exMsg = "")
        {
            string tuple = SystemInfo.GetCurrentWindowsResource().ToString();
            // The managed-heap size is converted to whole megabytes; for example, 52,428,800 bytes
            // becomes 50.
            string tgnc = (GC.GetTotalMemory(false) / 1048576L).ToString();
            // When an inner exception exists, its message, source and stack trace are reported
            // instead of the outer ones, with exMsg appended to the message. The process working
            // set is reported in fractional megabytes.
            SapAPI.WriteLogToServer(LogRecordTypeCode.ApplicationCrashCode,
                new UnhandledExModel()
                {
                    Data = "财税浏览器" + Device.Instance.BrowserVersion,
                    Ip = Device.Instance.ClientIP,
                    Code = 10001,
                    Msg = "浏览器日志记录应用程序崩溃，" + flag + "：",
                    ExMessage = (ex.InnerException == null ? ex.Message : ex.InnerException.Message) + exMsg,
                    ExSource = ex.InnerException == null ? ex.Source : ex.InnerException.Source,
                    ExStackTrace = ex.InnerException == null ? ex.StackTrace : ex.InnerException.StackTrace,
                    nsrsbh = nsrsbh,
                    prov = prov,
                    Dlsj = (DateTime.Now - LoginStartTime).TotalMinutes.ToString(),
                    Zjgrmc = SapAPI.AppUser?.UserFullName ?? "",
                    Zjjgmc = SapAPI.AppUser?.ZjjgName ?? "",
                    CxzsVersion = Device.Instance.CszsVersion,
                    CxzsIniMsg = Device.Instance.CszsIniMsg,
                    Nc = (Process.GetCurrentProcess().WorkingSet64) / 1024.00 / 1024.00,
                    Tuple = tuple,
                    TgNc = tgnc,
                    BrowserVersion = Device.Instance.BrowserVersion,
                    Mac = SystemInfo.MacAddress,
                    BrowserName = browserName,
                    OsVersion = Device.Instance.osVersion
                }.ToJson(), null, false);
        }

        /// <summary>
        /// 写菜单点击次数到服务器
        /// </summary>
        public static void WriteClickLogToServer(MdLogContent content)
        {
            try
            {
                CyroriaLogHelper.WaitWriteLogToServer(LogRecordTypeCode.MenuClickTimesCode, content, true);
            }
            catch (Exception ex)
            {
                // A failure to queue the click record is only logged as a warning and is not
                // rethrown.
                LogManager.WriteLogEx(Utils.SysCommon.LOGLEVEL.Warning, $"菜单点击记录异常：{ex.Message}{ex.StackTrace}");
            }
        }
    }
}
