/*
 * Process-wide static state shared by the browser windows: the config file path, open main windows
 * and the active one, settings, provider info, session, the URL history dictionary and an init
 * flag. Chrome availability is cached in a private field that CanUseChrome fills lazily and
 * CheckUseChrome overwrites.
 */
using Browser.BrowserUI.Models;
using Browser.Utils.SysCommon;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Browser.BrowserUI.Tabs;
using Browser.BrowserCore.Chrome;
using Newtonsoft.Json;

namespace Browser.BrowserUI
{
    public class BrowserData
    {
        private const string ExeConfigName = "Browser.ini";
        /// <summary>
        /// Resolved once next to the running executable.
        /// </summary>
        public static string ExeConfigPath { get; } = System.IO.Path.Combine(ProcessUtil.GetCurExePath(), ExeConfigName);

        public static List<MainWindow> MainWindows { get; set; } = new List<MainWindow>();


        /// <summary>
        /// Filled from HistoryUrls.json by BrowserEnv.InitPageHistory and written back by
        /// BrowserEnv.ExitBrowser.
        /// </summary>
        public static Dictionary<string, string> HistoryUrls = new Dictionary<string, string>();

        public static int UserClose { get; set; } = 0;

        public static string UserDataBaseDir { get; set; }
        public static MainWindow ActiveMainWindow { get; set; }
        public static AppSetting AppSettings { get; set; }

        /// <summary>
        /// 供应商信息
        /// </summary>
        public static ProviderInfo ProviderInfo { get; set; }


        /// <summary>
        /// 浏览器是否已经初始化完成
        /// </summary>
        public static bool BrowserInited { get; set; } = false;


        private static bool canUseChrome = false;

        public static bool CanUseChrome
        {
            get
            {
                // Once true the cached value sticks; while false, each read runs CheckChromeEnv
                // again, where a result of 0 means usable.
                canUseChrome = canUseChrome ? canUseChrome : DependHelper.CheckChromeEnv() == 0;
                return canUseChrome;
            }
        }

        /// <summary>
        /// 返回0，说明chrome可用
        /// 
        /// </summary>
        public static int CheckUseChrome()
        {
            // Always rechecks and overwrites the cache, so this can turn a cached true back to
            // false, unlike CanUseChrome.
            var result = DependHelper.CheckChromeEnv();
            canUseChrome = result == 0;
            return result;
        }

        /// <summary>
        /// 当前浏览器session
        /// </summary>
        public static string Session { get; set; }
    }
}
