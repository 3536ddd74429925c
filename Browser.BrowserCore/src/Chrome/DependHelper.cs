using Browser.Utils;
using Browser.Utils.Files;
using Browser.Utils.SysCommon;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// Chrome 依赖环境（ceflib 依赖包）：检查、下载安装、增量包，以及从依赖包目录加载 CefSharp
    /// </summary>
    public static class DependHelper
    {
        /// <summary>
        /// 程序目录
        /// </summary>
        public static string AppPath => ProcessUtil.GetCurExePath();

        /// <summary>
        /// 依赖包目录名（程序目录下），也是依赖包文件名的前缀
        /// </summary>
        public const string CeflibPath = "ceflib";

        /// <summary>
        /// 依赖包版本：Browser.ini [Base] ChromeVersion（切换内核时写入），107 或默认的 84
        /// </summary>
        public static int CeflibVersion => IniManager.GetStringValue(Path.Combine(AppPath, "Browser.ini"), "Base", "ChromeVersion", "") == "107" ? 107 : 84;

        /// <summary>
        /// 依赖包下载后的保存目录
        /// </summary>
        private static string DownloadDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cysalia");

        /// <summary>
        /// 依赖包文件名：ceflib.zip（84）、ceflib107.zip
        /// </summary>
        private static string PackageName => CeflibPath + (CeflibVersion == 84 ? "" : CeflibVersion.ToString());

        /// <summary>
        /// 检查 Chrome 依赖环境：0 可用，1 未安装，2 版本不符
        /// </summary>
        public static int CheckChromeEnv()
        {
            var coreDll = Path.Combine(AppPath, CeflibPath, "CefSharp.Core.dll");
            if (!File.Exists(coreDll))
            {
                return 1;
            }
            var version = FileVersionInfo.GetVersionInfo(coreDll).FileMajorPart;
            if (version != CeflibVersion)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, $"Chrome依赖包版本{version}与需要的版本{CeflibVersion}不符");
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// 下载并安装依赖包：从 url 下载 ceflib 压缩包（已下载过则直接使用），解压到程序目录下的 ceflib
        /// </summary>
        /// <param name="url">依赖包下载地址（目录）</param>
        /// <param name="error">失败原因</param>
        /// <param name="timeout">下载超时（毫秒）</param>
        public static bool LoadAndInstallEnv(string url, out string error, int timeout)
        {
            error = null;
            var zip = Path.Combine(DownloadDir, PackageName + ".zip");
            if (!File.Exists(zip))
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "下载Chrome依赖包：" + url);
                if (!Download(PackageUrl(url, PackageName + ".zip"), zip, timeout, out error))
                {
                    return false;
                }
            }
            if (!RetryUnZip(zip))
            {
                error = "Chrome依赖包安装失败：" + zip;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 解压已下载的依赖包到程序目录下的 ceflib，并检查环境
        /// </summary>
        public static bool RetryUnZip(string zip)
        {
            if (!File.Exists(zip))
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "Chrome依赖包不存在：" + zip);
                return false;
            }
            LogManager.WriteLogEx(LOGLEVEL.INFO, "解压Chrome依赖包：" + zip);
            if (!ZipUtil.UnZipWithFailRollback(zip, Path.Combine(AppPath, CeflibPath)))
            {
                return false;
            }
            return CheckChromeEnv() == 0;
        }

        /// <summary>
        /// 下载并安装增量包（ceflibDiff.zip、ceflib107Diff.zip），解压覆盖到 ceflib
        /// </summary>
        public static bool LoadAndInstallDiff(string url)
        {
            if (StringEx.IsEmpty(url))
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "未配置Chrome依赖包地址，不安装增量包");
                return false;
            }
            var name = PackageName + "Diff.zip";
            var zip = Path.Combine(DownloadDir, name);
            FileUtil.DeleteFile(zip);
            if (!FileUtil.DownloadFile(PackageUrl(url, name), zip))
            {
                return false;
            }
            LogManager.WriteLogEx(LOGLEVEL.INFO, "安装Chrome增量包：" + zip);
            return ZipUtil.UnZipWithFailRollback(zip, Path.Combine(AppPath, CeflibPath));
        }

        /// <summary>
        /// 从 ceflib 目录加载 CefSharp 的程序集（AppDomain.AssemblyResolve）
        /// </summary>
        public static Assembly ResolverCeflibPath(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name;
            if (!name.StartsWith("CefSharp", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            var file = Path.Combine(AppPath, CeflibPath, name + ".dll");
            return File.Exists(file) ? Assembly.LoadFile(file) : null;
        }

        private static string PackageUrl(string url, string fileName)
        {
            return url.TrimEnd('/', '\\') + "/" + fileName;
        }

        /// <summary>
        /// 下载到临时文件，完成后再改名，超时或中断时不留下不完整的压缩包
        /// </summary>
        private static bool Download(string url, string file, int timeout, out string error)
        {
            var tmp = file + ".tmp";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                var request = WebRequest.Create(url);
                request.Timeout = timeout;
                if (request is HttpWebRequest http)
                {
                    http.ReadWriteTimeout = timeout;
                }
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var fs = File.Create(tmp))
                {
                    stream.CopyTo(fs);
                }
                FileUtil.DeleteFile(file);
                File.Move(tmp, file);
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = "Chrome依赖包下载失败：" + ex.Message;
                LogManager.WriteLogEx(LOGLEVEL.ERROR, error + " " + url);
                FileUtil.DeleteFile(tmp);
                return false;
            }
        }
    }
}
