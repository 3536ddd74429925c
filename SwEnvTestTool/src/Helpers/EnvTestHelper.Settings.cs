using System.IO;
using System.Runtime.InteropServices;
using Browser.ApiMedium.Models;
using Browser.Utils.Business;
using Browser.Utils.SysCommon;

namespace SwEnvTestTool.Helpers
{
    public partial class EnvTestHelper
    {
        /// <summary>
        ///     主程序目录下的 Browser.ini（检测工具在主程序目录的 SwTool 下运行）
        /// </summary>
        public static string BrowserIni =>
            Path.Combine(Directory.GetCurrentDirectory().Replace("SwTool", ""), "Browser.ini");

        /// <summary>
        ///     市场地址：Browser.ini [Base] MarketUrl（与 Browser.Update 相同），未配置时为运行环境对应的市场地址
        /// </summary>
        private static string GetMarketUrl(string env)
        {
            var marketUrl = BrowserIni.GetStringValue("Base", "MarketUrl", "");
            return string.IsNullOrWhiteSpace(marketUrl) ? CyroriaApiEnvironment.ToMarketAPIUrl(env) : marketUrl;
        }

        /// <summary>
        ///     日志服务端（Sap中台）地址：Browser.ini [Api] CspApiUrl（与浏览器相同），未配置时为运行环境对应的地址
        /// </summary>
        public static string CspBaseUrl
        {
            get
            {
                var cspUrl = BrowserIni.GetStringValue("Api", "CspApiUrl", "");
                return string.IsNullOrWhiteSpace(cspUrl) ? ApiEnvironment.ToCspAPIUrl(GetEnvironmentFromLocal()) : cspUrl;
            }
        }

        /// <summary>
        ///     默认应用注册（IApplicationAssociationRegistration 的 COM 类）
        /// </summary>
        [ComImport, Guid("591209C7-767B-42B2-9FBA-44EE4615F2C7")]
        public class ApplicationAssociationRegistration
        {
        }
    }
}
