/*
 * Static start-up and shutdown steps for both browser kernels. It loads and saves the URL history
 * in BrowserData, sets IE feature and zone options, and initialises or shuts down the Chrome
 * runtime. It also deletes the Chrome cache folder. InitCookieSync installs two delegates that
 * copy cookies between IE and Chrome. SetChromeEnv marks Chrome as started so that ShutDownChrome,
 * reached through ExitBrowser, later waits on OtherThreadDisposed before shutting it down.
 */
using Browser.BrowserCore.Chrome;
using Browser.BrowserCore.IE;
using Browser.Utils.Extensions;
using Browser.Utils.SysCommon;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Browser.BrowserUI
{
    /// <summary>
    /// 浏览器环境
    /// </summary>
    public class BrowserEnv
    {
        /// <summary>
        /// 初始化浏览器历史记录
        /// </summary>
        public static void InitPageHistory()
        {
            try
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "初始化网页导航记录...");

                // Needs BrowserData.UserDataBaseDir set; a null directory makes Path.Combine
                // throw, which the catch below swallows.
                var historyUlrs = System.IO.Path.Combine(BrowserData.UserDataBaseDir, "HistoryUrls.json");
                // Loads only when the in-memory dictionary is still empty, so a second call cannot
                // overwrite entries gathered since start-up. Whitespace-only files are skipped.
                if (System.IO.File.Exists(historyUlrs) && BrowserData.HistoryUrls.Count == 0)
                {
                    var json = System.IO.File.ReadAllText(historyUlrs, Encoding.UTF8);
                    if (!StringEx.IsEmpty(json) && !StringEx.IsEmpty(json.Trim()))
                        BrowserData.HistoryUrls = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置IE内核版本
        /// </summary>
        /// <param name="ieVersion">IE内核版本</param>
        public static void SetIEEnv(int ieVersion)
        {
            LogManager.WriteLogEx(LOGLEVEL.INFO, $"设置IE内核版本{ieVersion}...");

            // The feature version is set first, then certificate checking is switched on.
            IEUtil.SetWebBrowserFeatures(ieVersion);

            //启用证书校验
            LogManager.WriteLogEx(LOGLEVEL.INFO, "设置IE环境...");
            IEUtil.SetCertificateVerificationChecked(true);
        }

        /// <summary>
        /// 设置添加IE受信任域名
        /// </summary>
        /// <param name="domainList">域名列表</param>
        public static void AddZoneMapDomains(List<string> domainList)
        {
            // Each domain is passed to IEUtil one at a time, in list order.
            domainList.ForEach(x =>
            {
                IEUtil.AddZoneMapDomains(x);
            });
        }

        /// <summary>
        /// 内核互通
        /// </summary>
        public static void InitCookieSync()
        {
            // If either delegate is missing, both are assigned anew, replacing any existing one.
            if (IEUtil.SyncCookiesHandle == null || ChromeSettings.SyncCookiesHandle == null)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "内核互通事件绑定...");

                IEUtil.SyncCookiesHandle = (string url, string cookies) =>
                {
                    // Cookie text is split on ';' and each piece on '='; pieces without '=' are
                    // skipped, and each copied cookie expires one day from now.
                    var cookiesArr = cookies.Split(';');
                    foreach (var item in cookiesArr)
                    {
                        string[] cookieInfo = item.Split('=');
                        if (cookieInfo.Count() >= 2)
                        {
                            string key = cookieInfo[0];
                            string value = cookieInfo[1];

                            ChromeSettings.SetCookie(url,
                                key,
                                value,
                                DateTime.Now.AddDays(1));
                        }
                    }
                };
                ChromeSettings.SyncCookiesHandle = (string url, string cookies) =>
                {
                    var cookiesArr = cookies.Split(';');
                    foreach (var item in cookiesArr)
                    {
                        string[] cookieInfo = item.Split('=');
                        if (cookieInfo.Length < 2)
                            continue;
                        string key = cookieInfo[0];
                        string value = cookieInfo[1];
                        // Dots are trimmed from both ends of the URL before it reaches IE, so
                        // ".a.b" becomes "a.b".
                        IEUtil.SetCookie(url.Trim('.'),
                            key,
                            value,
                            DateTime.Now.AddDays(1));
                    }
                };
            }


        }


        /// <summary>
        /// 设置Chrome依赖环境
        /// </summary>
        public static bool SetChromeEnv(bool useCache = true, bool accessibility = false)
        {
            try
            {
                // Set before the attempt, so ShutDownChrome still runs the Chrome shutdown even
                // when initialisation failed or threw.
                initedChrome = true;
                LogManager.WriteLogEx(LOGLEVEL.INFO, "设置Chrome依赖环境...");

                if (ChromeSettings.InitBrowser(useCache, accessibility))
                {
                    return true;
                }
                else
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Chrome依赖环境设置失败...");
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "谷歌初始化异常：" + ex.Message + ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// ShutDownChrome waits on this and then disposes it, so it serves a single shutdown.
        /// </summary>
        public static ManualResetEvent OtherThreadDisposed = new ManualResetEvent(false);
        static bool initedChrome = false;
        /// <summary>
        /// 浏览器关闭前的清理工作
        /// </summary>
        /// <param name="shutDownChrome">是否关闭内核进程</param>
        public static void ExitBrowser(bool shutDownChrome = true)
        {
            if (shutDownChrome)
            {
                // Chrome is shut down only when the settings show two browsers ("1") or make
                // Chrome the default, and the Chrome environment is usable.
                if (BrowserData.AppSettings.Show2Browser == "1" || BrowserData.AppSettings.DefaultBrowser == "Chrome")
                {
                    if (BrowserData.CanUseChrome)
                    {
                        ShutDownChrome();
                    }
                }
            }

            //写入历史记录
            if (!StringEx.IsEmpty(BrowserData.UserDataBaseDir))
            {
                System.IO.File.WriteAllText(System.IO.Path.Combine(BrowserData.UserDataBaseDir, "HistoryUrls.json"),
                    BrowserData.HistoryUrls.ToJson(), Encoding.UTF8);
            }
        }

        /// <summary>
        /// 关闭浏览器依赖
        /// </summary>
        public static void ShutDownChrome()
        {
            try
            {
                // Skipped entirely when SetChromeEnv was never called.
                if (initedChrome)
                {
                    // Waits up to 5000 ms for the signal and then goes on with shutdown whether or
                    // not it came.
                    OtherThreadDisposed.WaitOne(5000);
                    OtherThreadDisposed.Dispose();

                    LogManager.WriteLogEx(LOGLEVEL.INFO, "关闭谷歌环境");
                    ChromeSettings.ChromeShutdown();

                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(LOGLEVEL.ERROR, "关闭谷歌环境异常：", ex);
            }
        }

        /// <summary>
        /// 删除谷歌浏览器缓存
        /// </summary>
        public static void DeleteChromeCache()
        {
            try
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "删除谷歌缓存");
                // The cache folder sits next to the executable and is removed recursively with all
                // its contents; failures are logged, not thrown.
                var path = System.IO.Path.Combine(ProcessUtil.GetCurExePath(), "chromecache");
                if (System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(LOGLEVEL.ERROR, "删除谷歌缓存异常：", ex);
            }
        }

    }
}
