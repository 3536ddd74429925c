using System;
using System.Text;
using System.Web;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// 地址栏用到的网址字符串处理
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// 按指定编码解码网址，空串原样返回
        /// </summary>
        public static string UrlDecode(string url, Encoding encoding)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            return HttpUtility.UrlDecode(url, encoding);
        }

        /// <summary>
        /// 是否为带协议（http/https/ftp）的绝对网址
        /// </summary>
        public static bool IsUrl(string url)
        {
            Uri uri;
            return !string.IsNullOrWhiteSpace(url)
                && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp);
        }
    }
}
