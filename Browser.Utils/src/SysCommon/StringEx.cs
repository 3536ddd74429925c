using System;
using System.Text.RegularExpressions;

namespace Browser.Utils.SysCommon
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringEx
    {
        /// <summary>
        /// 是否为null或空白
        /// </summary>
        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// 对象是否为null或其文本为空白
        /// </summary>
        public static bool IsEmpty(this object o)
        {
            return o == null || string.IsNullOrWhiteSpace(o.ToString());
        }

        public static bool ToBool(this string s, bool defVal = false)
        {
            return bool.TryParse(s?.Trim(), out var v) ? v : defVal;
        }

        /// <summary>
        /// "true"/"1" 为 true，其余为 false
        /// </summary>
        public static bool ExToBool(string s)
        {
            s = s?.Trim();
            return s == "1" || "true".Equals(s, StringComparison.OrdinalIgnoreCase);
        }

        public static int ToInt32(string s, int defVal = 0)
        {
            return int.TryParse(s?.Trim(), out var v) ? v : defVal;
        }

        public static decimal ToDecimal(string s, decimal defVal = 0)
        {
            return decimal.TryParse(s?.Trim(), out var v) ? v : defVal;
        }

        /// <summary>
        /// 截取前 len 个字符
        /// </summary>
        public static string CutString(string s, int len)
        {
            if (s == null || s.Length <= len)
            {
                return s;
            }
            return s.Substring(0, len);
        }

        /// <summary>
        /// 是否匹配正则
        /// </summary>
        public static bool IsRightString(string s, string regex)
        {
            return s != null && Regex.IsMatch(s, regex);
        }

        /// <summary>
        /// 是否是 http/https/ftp 的绝对地址
        /// </summary>
        public static bool IsUri(string s)
        {
            return Uri.TryCreate(s, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp);
        }
    }
}
