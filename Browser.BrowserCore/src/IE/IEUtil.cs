using Browser.Utils.SysCommon;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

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
                if (!InternetSetCookie(url, name, value + "; expires=" + expires.ToUniversalTime().ToString("R")))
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

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);
    }
}
