/*
 * Turns an environment name, or a literal http/https address, into the base URL of the market
 * download service, with an optional sub-path appended. It also exposes a fixed user agent string
 * and a settable market URL field. CantReadFile builds a path under the executable's taxlib
 * folder, using the first ten characters of an encoded, reversed key as the file name.
 */
using Browser.Utils.SysCommon;
using System;
using TechnologyLibrary.Encrypt;

namespace Browser.Utils.Business
{
    /// <summary>
    /// 物税盘服务端请求地址，暂时被控制在本文件
    /// </summary>
    public static class CyroriaApiEnvironment
    {
        /// <summary>
        /// 浏览器自己的UA
        /// </summary>
        public const string SELF_USER_AGENT = "KG/1.0";

        /// <summary>
        /// 证书市场 API来源地址
        /// </summary>
        public static string MarketBaseUrl;

        /// <summary>
        /// 乱码配置文件
        /// </summary>
        public static string CantReadFile => System.IO.Path.Combine(ProcessUtil.GetCurExePath(),"taxlib",SimpleBase64.ToSimpleBase64(string.Join("", System.Linq.Enumerable.Reverse(HumanCantRead.CantReadKey)), 13).Substring(0, 10));//取文件存储目录

        /// <summary>
        /// 将在线证书市场的环境名称
        /// </summary>
        /// <param name="environmentString"></param>
        /// <param name="subPath">文件子目录</param>
        /// <returns></returns>
        public static string ToMarketAPIUrl(this string environmentString, string subPath = "")
        {
            
            // The result starts empty. It stays empty for an empty name, and for a name that is
            // neither an address nor one of the switch cases.
            string strBaseUrl = string.Empty;
            // An empty name returns at once, before any matching or sub-path handling.
            if (environmentString.IsEmpty())
            {
                return strBaseUrl;
            }
            // The name is upper-cased before matching, so "dev", "Dev" and "DEV" all select the
            // same address. Any name not listed leaves the base empty.
            // 环境名是地址（http/https）时直接作为市场地址
            if (environmentString.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || environmentString.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                strBaseUrl = environmentString.Trim().TrimEnd('/') + "/";
            }
            switch (environmentString.ToUpper())
            {
                case "DEV":
                    strBaseUrl = "https://marketdev.download.example/download/";
                    break;
                case "TEST":
                    strBaseUrl = "https://markettest.download.example/download/";
                    break;
                case "TESTB":
                    strBaseUrl = "https://markettestb.download.example/download/";
                    break;
                case "TESTC":
                    strBaseUrl = "https://markettestc.download.example/download/";
                    break;
                case "PRE":
                    strBaseUrl = "https://marketpre.download.example/download/";
                    break;
                case "PROD":
                    strBaseUrl = "https://market.download.example/download/";
                    break;
                // DEMO resolves to the same address as PROD.
                case "DEMO":
                    strBaseUrl = "https://market.download.example/download/";
                    break;
                case "SIM":
                    strBaseUrl = "https://marketsim.download.example/download/";
                    break;
            }
            // The sub-path is appended only when a base was found, so an unknown name yields an
            // empty string rather than the bare sub-path. For example, "test" with "a.zip" gives
            // the TEST address followed by a.zip.
            if (!strBaseUrl.IsEmpty())
            {
                strBaseUrl += subPath;
            }
            return strBaseUrl;
        }

    }
}
