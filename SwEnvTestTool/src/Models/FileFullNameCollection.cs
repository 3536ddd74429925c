using System.IO;

namespace SwEnvTestTool.Models
{
    /// <summary>
    /// 文件完整性检查的文件清单（相对主程序目录）与升级标识
    /// </summary>
    public static class FileFullNameCollection
    {
        /// <summary>
        /// 主程序目录下必须存在的文件；检查时改写为绝对路径
        /// </summary>
        public static string[] FileFullNameArray =
        {
            "Browser.TaxBrowser.exe",
            "Browser.Robot.exe",
            "Browser.ApiMedium.dll",
            "Browser.BrowserCore.dll",
            "Browser.BrowserUI.dll",
            "Browser.CA.dll",
            "Browser.CoreModels.dll",
            "Browser.HttpServer.dll",
            "Browser.HttpServer.Core.dll",
            "Browser.Models.dll",
            "Browser.OpenApi.dll",
            "Browser.Robot.Controllers.dll",
            "Browser.SapApi.dll",
            "Browser.Services.dll",
            "Browser.TaxBrowserUI.dll",
            "Browser.TaxCommon.dll",
            "Browser.TaxControl.dll",
            "Browser.Utils.dll",
            "Browser.Utils.AssemblyEx.dll",
            "Browser.YCApi.dll",
            "TechnologyLibrary.dll",
            Path.Combine("Update", "Browser.Update.exe"),
            Path.Combine("Printer", "Browser.PrinterControl.exe"),
            Path.Combine("ceflib", "CefSharp.Core.dll")
        };

        /// <summary>
        /// 升级标识：主程序目录下 UpgradeFlag.ini 的内容（与浏览器相同），升级包为 升级标识.zip
        /// </summary>
        public static string UpgradeFlag
        {
            get
            {
                var file = Path.Combine(Directory.GetCurrentDirectory().Replace("SwTool", ""), "UpgradeFlag.ini");
                return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
            }
        }
    }
}
