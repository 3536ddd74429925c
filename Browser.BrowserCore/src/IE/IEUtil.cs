using Browser.BrowserCore.Models;
using Browser.Utils.SysCommon;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Browser.BrowserCore.IE
{
    /// <summary>
    /// IE 环境设置：注册表中的内核特性、受信任站点、证书校验、Json 预览，Cookie 及 Internet 选项
    /// </summary>
    public static class IEUtil
    {
        /// <summary>
        /// 内核版本模拟
        /// </summary>
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        /// <summary>
        /// Internet 设置
        /// </summary>
        private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        /// <summary>
        /// 受信任站点
        /// </summary>
        private const string ZoneMapDomainsKey = InternetSettingsKey + @"\ZoneMap\Domains";

        /// <summary>
        /// Json 内容类型
        /// </summary>
        private const string JsonContentTypeKey = @"Software\Classes\MIME\Database\Content Type\application/json";

        /// <summary>
        /// 内核互通：IE 页面加载完成后，以（地址，Cookie 串）调用
        /// </summary>
        public static Action<string, string> SyncCookiesHandle { get; set; }

        /// <summary>
        /// 设置本程序 WebBrowser 使用的 IE 内核版本（如 11 写入 11000）
        /// </summary>
        public static void SetWebBrowserFeatures(int ieVersion)
        {
            if (ieVersion < 7)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, $"IE版本{ieVersion}无效，不设置内核版本");
                return;
            }
            var exeName = Path.GetFileName(ProcessUtil.GetCurExeFileFullName());
            using (var key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
            {
                key.SetValue(exeName, ieVersion * 1000, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// 启用（停用）服务器证书吊销检查
        /// </summary>
        public static void SetCertificateVerificationChecked(bool isChecked)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(InternetSettingsKey))
            {
                key.SetValue("CertificateRevocation", isChecked ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// 添加受信任站点（http、https 均为受信任区域 2）
        /// </summary>
        public static void AddZoneMapDomains(string domain)
        {
            if (StringEx.IsEmpty(domain))
            {
                return;
            }
            using (var key = Registry.CurrentUser.CreateSubKey(ZoneMapDomainsKey + "\\" + domain))
            {
                key.SetValue("http", 2, RegistryValueKind.DWord);
                key.SetValue("https", 2, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// IE 中直接显示 Json 内容（按文本预览），关闭时恢复为下载
        /// </summary>
        public static void SetIEShowJson(bool isShow)
        {
            if (isShow)
            {
                using (var key = Registry.CurrentUser.CreateSubKey(JsonContentTypeKey))
                {
                    key.SetValue("CLSID", "{25336920-03F9-11cf-8FD0-00AA00686F13}", RegistryValueKind.String);
                    key.SetValue("Encoding", 0x08000000, RegistryValueKind.DWord);
                }
            }
            else
            {
                Registry.CurrentUser.DeleteSubKeyTree(JsonContentTypeKey, false);
            }
        }

        /// <summary>
        /// 设置 IE Cookie
        /// </summary>
        public static void SetCookie(string url, string name, string value, DateTime expires)
        {
            try
            {
                if (!url.Contains("://"))
                {
                    url = "http://" + url;
                }
                if (!SetCookie(url, new CookieModel { Name = name, Value = value, Expires = expires }))
                {
                    LogManager.WriteLogEx(LOGLEVEL.WARN, $"设置IE Cookie失败：{url} {name}");
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteException(LOGLEVEL.ERROR, "设置IE Cookie异常：", ex);
            }
        }

        /// <summary>
        /// 设置 IE Cookie（含域名、路径、有效期、Secure、HttpOnly），返回是否设置
        /// </summary>
        public static bool SetCookie(string url, CookieModel cookie)
        {
            var data = new StringBuilder(cookie.Value);
            if (!StringEx.IsEmpty(cookie.Domain)) data.Append("; domain=" + cookie.Domain);
            if (!StringEx.IsEmpty(cookie.Path)) data.Append("; path=" + cookie.Path);
            if (cookie.Expires != null) data.Append("; expires=" + cookie.Expires.Value.ToUniversalTime().ToString("R"));
            if (cookie.Secure) data.Append("; secure");
            if (cookie.HttpOnly) data.Append("; httponly");
            return InternetSetCookieEx(url, cookie.Name, data.ToString(), cookie.HttpOnly ? INTERNET_COOKIE_HTTPONLY : 0, IntPtr.Zero) != 0;
        }

        /// <summary>
        /// IE 中该地址的 Cookie（含 HttpOnly）；IE 只给出名称和值
        /// </summary>
        public static List<CookieModel> GetCookies(string url)
        {
            int size = 0;
            InternetGetCookieEx(url, null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero);
            var data = new StringBuilder(size + 1);
            if (size == 0 || !InternetGetCookieEx(url, null, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                return new List<CookieModel>();
            }
            return ParseCookies(new Uri(url).Host, data.ToString());
        }

        /// <summary>
        /// 把 Cookie 串（name=value; name2=value2）转为 CookieModel
        /// </summary>
        internal static List<CookieModel> ParseCookies(string domain, string cookies)
        {
            return cookies.Split(';').Select(a => a.Split(new[] { '=' }, 2)).Where(a => a[0].Trim() != "")
                .Select(a => new CookieModel { Name = a[0].Trim(), Value = a.Length > 1 ? a[1].Trim() : "", Domain = domain, Path = "/" }).ToList();
        }

        /// <summary>
        /// 删除 IE 中该地址的 Cookie，返回删除的个数
        /// </summary>
        public static int DeleteCookies(string url)
        {
            return GetCookies(url).Count(c => InternetSetCookieEx(url, c.Name, "; expires=Thu, 01 Jan 1970 00:00:00 GMT", INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) != 0);
        }

        /// <summary>
        /// 打开 Internet 选项
        /// </summary>
        public static void IneternetOption()
        {
            try
            {
                Process.Start("rundll32.exe", "shell32.dll,Control_RunDLL inetcpl.cpl");
            }
            catch (Exception ex)
            {
                LogManager.WriteException(LOGLEVEL.ERROR, "打开Internet选项异常：", ex);
            }
        }

        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int InternetSetCookieEx(string lpszUrl, string lpszCookieName, string lpszCookieData, int dwFlags, IntPtr dwReserved);

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize, int dwFlags, IntPtr lpReserved);

    }
}
