/*
 * Checks for and installs upgrades of the updater executable, the daemon and the browser itself,
 * using packages from a market server. Each path downloads a JSON descriptor, compares one of its
 * version fields with the local version segment by segment, and acts only when the server's
 * version is higher. The server base comes from MarketUrl, which is either an ini override or
 * derived from the API environment. UpgradeFlag, read from UpgradeFlag.ini, names the browser
 * package. CheckUpgrade only reports whether an update exists, and RunUpdateExe hands the package
 * name to the external updater. Running updater or daemon processes are killed before their
 * folders are unzipped over.
 */
using Browser.BrowserCore;
using Browser.Utils;
using Browser.Utils.Business;
using Browser.Utils.Files;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;

namespace Browser.BrowserUI.Helpers {
    /// <summary>
    /// 应用升级，包括浏览器程序，浏览器更新程序，驱动程序等
    /// </summary>
    public class AppUpgrade {
        /// <summary>
        /// 升级标识
        /// </summary>
        private static string UpgradeFlag {
            // The file is re-read on every access, and CheckUpgrade reads it three times. Outside
            // PROD a non-empty flag gets the environment as a suffix, so "Browser" in environment
            // "TEST" becomes "Browser_TEST". A missing file yields an empty flag.
            get {
                string upgradeFlagConfigFile = Path.Combine(ProcessUtil.GetCurExePath(), "UpgradeFlag.ini");
                if (File.Exists(upgradeFlagConfigFile)) {
                    string upgradeFlag = File.ReadAllText(upgradeFlagConfigFile).Trim();
                    if (!upgradeFlag.IsEmpty() && BrowserData.AppSettings.ApiEnvironment != "PROD") {
                        return upgradeFlag + "_" + BrowserData.AppSettings.ApiEnvironment;
                    }
                    return upgradeFlag;
                }
                return "";
            }
        }

        /// <summary>
        /// 市场地址：Browser.ini [Base] MarketUrl（与更新程序相同），未配置时为运行环境对应的市场地址
        /// </summary>
        private static string MarketUrl(string subPath = "") {
            string marketUrl = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "MarketUrl", "");
            // An ini value is used verbatim with subPath appended. Callers concatenate file names
            // directly onto the result, so a configured URL must already end with a separator.
            return marketUrl.IsEmpty() ? BrowserData.AppSettings.ApiEnvironment.ToMarketAPIUrl(subPath) : marketUrl + subPath;
        }

        /// <summary>
        /// 按段比较版本号
        /// </summary>
        private static int CompareVersion(string a, string b) {
            // Segments are compared numerically, not as text: "1.2.10" against "1.2.9" stops at
            // the third segment and returns 1 because 10 > 9. A missing segment counts as 0, so
            // "1.2" equals "1.2.0". A non-numeric segment makes long.Parse throw, and the
            // exception goes to the caller.
            string[] x = a.Split('.'), y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++) {
                long p = i < x.Length ? long.Parse(x[i]) : 0;
                long q = i < y.Length ? long.Parse(y[i]) : 0;
                if (p != q) return p.CompareTo(q);
            }
            return 0;
        }

        /// <summary>
        /// 浏览器更新程序升级，旧版本在升级时会更新掉
        /// </summary>
        public static int UpdateExeUpgrade() {
            // Returns 0 only after a successful unzip. Every other outcome returns -1, including a
            // missing updater, an updater that is already current, a failed download and any
            // caught exception.
            try {
                string curPath = ProcessUtil.GetCurExePath();
                string curUpdateExePath = Path.Combine(curPath, "Update", "Browser.Update.exe");
                if (File.Exists(curUpdateExePath)) {
                    string currentVersion = FileVersionInfo.GetVersionInfo(curUpdateExePath).ProductVersion;
                    string serverUrl = MarketUrl();
                    string upgradeFlag = "BrowserUpdate";
                    // With ShowUIType "2" the descriptor and the package both use the "JC_"
                    // prefixed names.
                    if (BrowserData.AppSettings.ShowUIType == "2") {
                        upgradeFlag = "JC_" + upgradeFlag;
                    }
                    string localJsonPath = Path.Combine(curPath, upgradeFlag + ".json");

                    //下载升级配置文件
                    if (FileUtil.DownloadFile(serverUrl + upgradeFlag + ".json", localJsonPath)) {
                        if (File.Exists(localJsonPath)) {
                            JObject localJson = JObject.Parse(File.ReadAllText(localJsonPath));
                            // This descriptor is compared on its "Version" field, while the daemon
                            // and browser checks read "IncrementVersion".
                            if (CompareVersion(currentVersion, localJson["Version"].ToString()) >= 0) {
                                //如果本地版本大于等于服务器版本
                                LogManager.Info("当前更新程序版本已是最新版本：" + currentVersion);
                            }
                            else {
                                //下载升级包到本地
                                string tmpPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaxBrowser");
                                // The package is downloaded under LocalApplicationData\TaxBrowser
                                // rather than next to the executable.
                                if (!Directory.Exists(tmpPath)) {
                                    Directory.CreateDirectory(tmpPath);
                                }
                                string localFilePath = Path.Combine(tmpPath, upgradeFlag + ".zip");
                                // Removes any package left at this path by an earlier run before
                                // downloading the new one.
                                if (File.Exists(localFilePath)) {
                                    LogManager.WriteLogEx(LOGLEVEL.S_INFO, "删除本地已下载的增量包...");
                                    File.Delete(localFilePath);
                                }

                                if (FileUtil.DownloadFile(serverUrl + upgradeFlag + ".zip", localFilePath)) {
                                    LogManager.WriteLogEx(LOGLEVEL.S_INFO, "目标文件 =>" + localFilePath);
                                    // curPath now points to the Update subfolder, which is where
                                    // the package is extracted.
                                    curPath = Path.Combine(curPath, "Update");
                                    LogManager.WriteLogEx(LOGLEVEL.S_INFO, "迁移目录 =>" + curPath);

                                    //如果仍然存在旧版Update程序，则kill掉
                                    if (ProcessUtil.Exist("Browser.Update")) {
                                        // The updater is stopped here because its own files are
                                        // about to be replaced.
                                        LogManager.WriteLogEx(LOGLEVEL.S_INFO, "Browser.Update存在，Kill掉...");
                                        ProcessUtil.Kill("Browser.Update");
                                    }

                                    // On failure the method only logs and falls through to the
                                    // final -1.
                                    if (!ZipUtil.UnZipWithFailRollback(localFilePath, curPath)) {
                                        LogManager.WriteLogEx(LOGLEVEL.S_INFO, "文件安装失败;" + localFilePath + " => " + curPath);
                                    }
                                    else {
                                        LogManager.Info("更新程序升级成功");
                                        return 0;
                                    }
                                }
                                else {
                                    LogManager.Info("更新程序升级包下载失败");
                                }
                            }
                        }
                    }
                    else {
                        LogManager.Info("更新程序升级版本文件下载失败");
                    }
                }
            }
            catch (Exception ex) {
                LogManager.Error("检查升级浏览器更新程序异常：", ex);
            }
            return -1;
        }

        /// <summary>
        /// 执行更新程序
        /// </summary>
        public static int RunUpdateExe(bool isShowWait = false) {
            //如果有签章配置客户端则先结束签章配置客户端进程
            if (ProcessUtil.Exist("SwEnvTestTool")) {
                // Runs before the updater starts, so this process is already gone when updating
                // begins.
                ProcessUtil.Kill("SwEnvTestTool");
            }

            // Unlike the other methods, this path is resolved from the current working directory
            // instead of GetCurExePath.
            string updateEXE = Path.Combine(Directory.GetCurrentDirectory(), "Update", "Browser.Update.exe");
            if (!File.Exists(updateEXE)) {
                LogManager.WriteLogEx(LOGLEVEL.S_ERROR, "RunUpdateExe =>" + updateEXE + "不存在");
                return -1;
            }
            LogManager.WriteLogEx(LOGLEVEL.S_INFO, "启动升级程序 =>" + updateEXE);
            BrowserData.ExeConfigPath.WriteValue("Base", "IsUpdateFirstOpen", "1");     //检查浏览器更新后标识为首次启动，如果执行更新操作会走搜索升级包流程，如果不升级会在浏览器工程中创建目录，并标识非首次启动
            // The argument is the package name plus an optional flag, for example
            // "Browser_TEST.zip ShowWait". StartProcess's return value is passed straight back to
            // the caller.
            return ProcessUtil.StartProcess(updateEXE, UpgradeFlag + ".zip" + (isShowWait ? " ShowWait" : ""), false);
        }

        /// <summary>
        /// 检查 或 安装、更新守护进程
        /// </summary>
        public static void CheckAndUpdateDaemon() {
            string curPath = ProcessUtil.GetCurExePath();
            string daemonExe = Path.Combine(curPath, "Daemon", "Browser.Daemon.exe");
            // Daemon files live under the "cszs/" subpath of the market URL.
            string serverUrl = MarketUrl("cszs/");
            // A missing daemon is installed without any version check. Its folder is created
            // first.
            if (!File.Exists(daemonExe)) {
                LogManager.WriteLogEx(LOGLEVEL.S_INFO, "守护进程不存在，将安装守护进程...");
                string parentDir = Path.GetDirectoryName(daemonExe);
                if (!Directory.Exists(parentDir)) {
                    Directory.CreateDirectory(parentDir);
                }
                DownloadAndInstallDaemon(curPath, serverUrl);
            }
            else {
                LogManager.WriteLogEx(LOGLEVEL.S_INFO, "检查更新守护进程...");
                string jsonPath = Path.Combine(curPath, "BrowserDaemonUpdate.json");
                // Short-circuit evaluation means the descriptor is only checked for existence
                // after a successful download.
                if (FileUtil.DownloadFile(serverUrl + "BrowserDaemonUpdate.json", jsonPath) && File.Exists(jsonPath)) { //下载守护进程升级配置文件
                    // This method has no try/catch, so a parse error from the JSON or from
                    // CompareVersion reaches the caller.
                    JObject daemonServerJson = JObject.Parse(File.ReadAllText(jsonPath));
                    string localVersion = FileVersionInfo.GetVersionInfo(daemonExe).ProductVersion;
                    if (CompareVersion(localVersion, daemonServerJson["IncrementVersion"].ToString()) >= 0) {
                        LogManager.WriteLogEx(LOGLEVEL.S_INFO, "当前守护进程已是最新版本：" + localVersion);
                    }
                    else {
                        LogManager.WriteLogEx(LOGLEVEL.S_INFO, "即将更新守护进程...");
                        // The bool returned by DownloadAndInstallDaemon is ignored here and in the
                        // install branch.
                        DownloadAndInstallDaemon(curPath, serverUrl);
                    }
                }
                else {
                    LogManager.WriteLogEx(LOGLEVEL.S_INFO, "不存在守护程序升级配置文件，不进行升级");
                }
            }
        }

        /// <summary>
        /// 下载并安装守护进程
        /// </summary>
        /// <returns>升级成功返回true，失败返回false</returns>
        private static bool DownloadAndInstallDaemon(string curPath, string serverUrl) {
            // The daemon package is stored in the executable folder and is overwritten on each
            // download.
            string daemonZip = Path.Combine(curPath, "BrowserDaemonUpdate.zip");
            if (FileUtil.DownloadFile(serverUrl + "BrowserDaemonUpdate.zip", daemonZip)) {
                //如果仍然存在旧版Daemon程序，则kill掉
                if (ProcessUtil.Exist("Browser.Daemon")) {
                    LogManager.WriteLogEx(LOGLEVEL.S_INFO, "Daemon存在，Kill掉...");
                    ProcessUtil.Kill("Browser.Daemon");
                    // Waits briefly so the killed process can exit before its files are
                    // overwritten.
                    System.Threading.Thread.Sleep(500);
                }
                if (ZipUtil.UnZipWithFailRollback(daemonZip, Path.Combine(curPath, "Daemon"))) {
                    LogManager.WriteLogEx(LOGLEVEL.S_INFO, "升级守护进程成功...");
                    return true;
                }
            }
            else {
                LogManager.WriteLogEx(LOGLEVEL.S_INFO, "下载守护进程升级包失败...");
            }
            // Reached on a failed download and also on a failed unzip; only the download failure
            // is logged.
            return false;
        }

        /// <summary>
        /// 检查浏览器升级，检查更新
        /// </summary>
        /// <param name="appVersion">浏览器版本</param>
        /// <returns>成功返回成功，失败返回失败及错误信息</returns>
        public static BaseResult CheckUpgrade(string appVersion) {
            // This guard runs outside the try block, so an exception while reading UpgradeFlag.ini
            // propagates to the caller.
            if (UpgradeFlag.IsEmpty()) {
                return BaseResult.ErrorResult(CustomError.Sys_Exception.Code, "未设置更新标识名称，无法检查更新");
            }
            string result = "检查升级失败";
            try {
                string curPath = ProcessUtil.GetCurExePath();
                // The descriptor URL and the local file share the UpgradeFlag name, for example
                // "Browser_TEST.json".
                string serverUrl = MarketUrl() + UpgradeFlag + ".json";
                string jsonPath = Path.Combine(curPath, UpgradeFlag + ".json");
                //下载升级配置文件
                if (FileUtil.DownloadFile(serverUrl, jsonPath)) {
                    if (File.Exists(jsonPath)) {
                        JObject file = JObject.Parse(File.ReadAllText(jsonPath));
                        // The server version is higher only when this comparison is negative. In
                        // that case success is returned without downloading anything, and the
                        // actual installation is left to RunUpdateExe.
                        if (CompareVersion(appVersion, file["IncrementVersion"].ToString()) >= 0) {    //如果本地版本大于等于服务器版本
                            result = "当前版本已是最新版本：" + appVersion;
                            LogManager.WriteLogEx(LOGLEVEL.S_INFO, result);
                        }
                        else {
                            return CustomError.Success;
                        }
                    }
                }
                else {
                    result = "升级版本文件下载失败";
                }
            }
            catch (Exception ex) {
                result = "检查升级异常";
                LogManager.WriteException(LOGLEVEL.S_ERROR, result + "：", ex);
            }
            // Every path except a newer server version ends here. That includes "already latest",
            // where success in the ordinary sense still returns an error result. If the download
            // succeeds but the file is absent, the default failure message is kept.
            return BaseResult.ErrorResult(CustomError.Sys_Exception.Code, result);
        }
    }
}
