using Browser.Utils;
using Browser.Utils.Business;
using Browser.Utils.Files;
using Browser.Utils.SysCommon;
using System;
using System.IO;
using System.Threading;

namespace Browser.Update
{
    /// <summary>
    /// 升级包安装步骤（下载、关闭进程、解压覆盖、重启浏览器），由 LoadWindow 按顺序调用
    /// </summary>
    public class UpdateWorker
    {
        /// <summary>
        /// 更新前需要关闭的进程：浏览器、Robot 及占用安装目录文件的工具
        /// </summary>
        private static readonly string[] CloseProcessNames = { App.BrowserName, App.RobotName, "AttachTool" };

        /// <summary>
        /// 主程序目录（安装目录）
        /// </summary>
        public string MainPath { get; }

        /// <summary>
        /// 升级包名称，如 UpgradeFlag.zip
        /// </summary>
        public string PackName { get; }

        /// <summary>
        /// 升级包下载目录
        /// </summary>
        public string DownloadPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaxBrowser");

        /// <summary>
        /// 升级包本地路径
        /// </summary>
        public string PackFile => Path.Combine(DownloadPath, PackName);

        public UpdateWorker(string mainPath, string packName)
        {
            MainPath = mainPath;
            PackName = packName;
        }

        /// <summary>
        /// 升级包下载地址：Browser.ini [Base] MarketUrl 指定的市场地址，未指定时为运行环境（主程序目录下 RunEnvironment.ini，空为 PROD）对应的市场地址
        /// </summary>
        public string GetDownloadUrl()
        {
            var marketUrl = IniManager.GetStringValue(Path.Combine(MainPath, "Browser.ini"), "Base", "MarketUrl", "");
            if (!marketUrl.IsEmpty())
            {
                return marketUrl + PackName;
            }
            var env = "";
            var iniFile = Path.Combine(MainPath, "RunEnvironment.ini");
            if (File.Exists(iniFile))
            {
                env = File.ReadAllText(iniFile).Trim();
            }
            return CyroriaApiEnvironment.ToMarketAPIUrl(env.IsEmpty() ? "PROD" : env, PackName);
        }

        /// <summary>
        /// 下载升级包，本地已存在则直接使用
        /// </summary>
        public bool DownloadPack()
        {
            if (File.Exists(PackFile))
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "升级包已存在：" + PackFile);
                return true;
            }
            var url = GetDownloadUrl();
            LogManager.WriteLogEx(LOGLEVEL.INFO, "下载升级包：" + url + " => " + PackFile);
            return FileUtil.DownloadFile(url, PackFile);
        }

        /// <summary>
        /// 关闭浏览器、Robot 及工具，等待其退出后再覆盖文件
        /// </summary>
        public void CloseApps()
        {
            foreach (var name in CloseProcessNames)
            {
                if (ProcessUtil.Exist(name, false))
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, name + "存在，kill掉");
                    ProcessUtil.Kill(name);
                }
            }
            Thread.Sleep(2000);
        }

        /// <summary>
        /// 解压升级包到安装目录，失败时回滚；安装后删除升级包，下次更新重新下载
        /// </summary>
        public bool Install()
        {
            var result = ZipUtil.UnZipWithFailRollback(PackFile, MainPath);
            LogManager.WriteLogEx(result ? LOGLEVEL.INFO : LOGLEVEL.ERROR, (result ? "升级包安装成功：" : "升级包安装失败，已回滚：") + PackFile + " => " + MainPath);
            FileUtil.DeleteFile(PackFile);
            return result;
        }

        /// <summary>
        /// 启动浏览器
        /// </summary>
        public int StartBrowser()
        {
            LogManager.WriteLogEx(LOGLEVEL.INFO, "启动浏览器...");
            return ProcessUtil.StartProcess(Path.Combine(MainPath, App.BrowserName + ".exe"), "", false, false, true);
        }
    }
}
