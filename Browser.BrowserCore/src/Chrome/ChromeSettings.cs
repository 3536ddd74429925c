using Browser.BrowserCore.Models;
using Browser.Utils.SysCommon;
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// Chrome 内核（CefSharp）的初始化、关闭与 Cookie
    /// </summary>
    public static class ChromeSettings
    {
        /// <summary>
        /// 内核互通：Chrome 页面加载完成后，按 Cookie 所属域名以（域名，Cookie 串）调用
        /// </summary>
        public static Action<string, string> SyncCookiesHandle { get; set; }

        /// <summary>
        /// 初始化内核，每个进程只需一次
        /// </summary>
        /// <param name="useCache">缓存写入程序目录下的 chromecache</param>
        /// <param name="accessibility">启用辅助功能（供界面自动化读取页面）</param>
        public static bool InitBrowser(bool useCache, bool accessibility)
        {
            if (Cef.IsInitialized)
            {
                return true;
            }
            var settings = new CefSettings { Locale = "zh-CN" };
            if (useCache)
            {
                settings.CachePath = Path.Combine(DependHelper.AppPath, "chromecache");
            }
            if (accessibility)
            {
                settings.CefCommandLineArgs.Add("force-renderer-accessibility", "1");
            }
            return Cef.Initialize(settings);
        }

        /// <summary>
        /// 关闭内核
        /// </summary>
        public static void ChromeShutdown()
        {
            Cef.Shutdown();
        }

        /// <summary>
        /// 设置 Chrome Cookie
        /// </summary>
        public static void SetCookie(string url, string name, string value, DateTime expires)
        {
            Cef.GetGlobalCookieManager().SetCookieAsync(url, new Cookie { Name = name, Value = value, Expires = expires });
        }

        /// <summary>
        /// 设置 Chrome Cookie（含域名、路径、有效期、Secure、HttpOnly），返回是否设置
        /// </summary>
        public static bool SetCookie(string url, CookieModel cookie)
        {
            return Cef.GetGlobalCookieManager().SetCookieAsync(url, new Cookie
            {
                Name = cookie.Name,
                Value = cookie.Value,
                Domain = cookie.Domain,
                Path = cookie.Path,
                Expires = cookie.Expires,
                HttpOnly = cookie.HttpOnly,
                Secure = cookie.Secure
            }).Result;
        }

        /// <summary>
        /// Chrome 中该地址的 Cookie（含 HttpOnly）
        /// </summary>
        public static List<CookieModel> GetCookies(string url)
        {
            return Cef.GetGlobalCookieManager().VisitUrlCookiesAsync(url, true).Result.Select(c => new CookieModel
            {
                Name = c.Name,
                Value = c.Value,
                Domain = c.Domain,
                Path = c.Path,
                Expires = c.Expires,
                HttpOnly = c.HttpOnly,
                Secure = c.Secure
            }).ToList();
        }

        /// <summary>
        /// 删除 Chrome 中该地址的 Cookie，返回删除的个数
        /// </summary>
        public static int DeleteCookies(string url)
        {
            return Cef.GetGlobalCookieManager().DeleteCookiesAsync(url).Result;
        }

        /// <summary>
        /// 把页面的 Cookie 按域名交给 SyncCookiesHandle
        /// </summary>
        internal static void SyncCookies(string url)
        {
            var handle = SyncCookiesHandle;
            if (handle == null)
            {
                return;
            }
            Cef.GetGlobalCookieManager().VisitUrlCookiesAsync(url, true).ContinueWith(t =>
            {
                try
                {
                    foreach (var domain in t.Result.GroupBy(c => c.Domain))
                    {
                        handle(domain.Key, string.Join(";", domain.Select(c => c.Name + "=" + c.Value)));
                    }
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(LOGLEVEL.ERROR, "Chrome Cookie同步异常：", ex);
                }
            });
        }
    }
}
