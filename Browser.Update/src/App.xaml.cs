/*
 * Decides at startup how this updater process runs, based on its command-line arguments. With no
 * arguments it logs and exits. With "ChangeChrome" it ends the robot and browser processes and
 * swaps in the core DLL and ceflib folder for a requested kernel version. It then records the
 * version in Browser.ini, restarts the browser and exits. Otherwise a named mutex lets the first
 * instance start the WPF application normally, and a later instance may start only if it was
 * launched with "ShowWait".
 */
using Browser.Utils.SysCommon;
using Browser.Utils.Proc;
using System;
using System.Windows;
using Microsoft.VisualBasic;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace Browser.Update
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        internal const string DaemonName = "Browser.Daemon";
        /// <summary>
        /// Process names passed to ProcessUtil.Exist and Kill, which end the robot and the browser
        /// before a kernel switch.
        /// </summary>
        internal const string BrowserName = "Browser.TaxBrowser";
        internal const string RobotName = "Browser.Robot";

        /// <summary>
        /// Arguments saved from StartupEventArgs; Args[0] picks the mode, and Args[1] holds the
        /// mode's parameter.
        /// </summary>
        internal static string[] Args;
        /// <summary>
        /// Set to true only on the path where the mutex already exists and the instance was
        /// launched with "ShowWait".
        /// </summary>
        internal static bool ShowWait;

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                var path = ProcessUtil.GetMainExePath();
                // Logs go to a folder named after the running process, under Logger beside the
                // main executable.
                LogManager.LogPath = Path.Combine(path, "Logger", Process.GetCurrentProcess().ProcessName);
                Args = e.Args;
                if (Args == null || Args.Length == 0)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, "Browser.Update =>非法启动，退出程序...");
                    Environment.Exit(0);
                    return;
                }

                LogManager.WriteLogEx(LOGLEVEL.INFO, "Browser.Update启动...");
                if (Args[0] == "ChangeChrome")
                {
                    try
                    {
                        LogManager.WriteLogEx(LOGLEVEL.INFO, "切换谷歌内核开始...");
                        if (ProcessUtil.Exist(RobotName, false))
                        {
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "Robot存在，kill掉");
                            ProcessUtil.Kill(RobotName);
                        }
                        if (ProcessUtil.Exist(BrowserName, false))
                        {
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "浏览器存在，kill掉");
                            ProcessUtil.Kill(BrowserName);
                        }
                        // Gives the killed processes time to end before their DLL is overwritten
                        // and their folders are renamed.
                        Thread.Sleep(2000);
                        // Args[1] is expected as "current|target", for example "old|new". A
                        // missing argument or a missing '|' throws here and is handled by the
                        // inner catch.
                        var arr = Args[1].Split('|');
                        const string dllName = "Browser.BrowserCore.dll";//chrome内核替换文件名
                        var chromeVer = arr[1];
                        // The target pack is checked before anything is changed, so a missing
                        // folder leaves the DLL and ini untouched.
                        if (!Directory.Exists(Path.Combine(path, "ceflib" + chromeVer)))
                        {
                            throw new DirectoryNotFoundException("谷歌内核包不存在：ceflib" + chromeVer);
                        }

                        LogManager.WriteLogEx(LOGLEVEL.INFO, "切换谷歌内核到 " + chromeVer + " 版本");
                        // The DLL is read from a folder named by the bare version under the main
                        // path. FileMode.Create then truncates and replaces the DLL in the main
                        // path.
                        using (var fs = new FileStream(Path.Combine(path, chromeVer, dllName), FileMode.Open, FileAccess.Read))
                        {
                            var bytes = new byte[fs.Length];
                            fs.Read(bytes, 0, bytes.Length);
                            using (var fsWrite = new FileStream(Path.Combine(path, dllName), FileMode.Create, FileAccess.Write))
                            {
                                fsWrite.Write(bytes, 0, bytes.Length);
                            }
                        }
                        // Stores the new version under Base/ChromeVersion in Browser.ini.
                        IniManager.WriteValue(Path.Combine(path, "Browser.ini"), "Base", "ChromeVersion", chromeVer);

                        var targetPackPath = Path.Combine(path, "ceflib");

                        // Order matters here. The current ceflib is renamed away first, so the
                        // name is free when the target copy moves in. For example, "old|new" turns
                        // ceflib into ceflibold and ceflibnew into ceflib. ceflibnew was confirmed
                        // to exist before the library was replaced.
                        if (Directory.Exists(targetPackPath))
                        {
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "备份谷歌内核包：" + arr[0]);
                            FileSystem.Rename(targetPackPath, targetPackPath + arr[0]);
                        }
                        if (Directory.Exists(targetPackPath + chromeVer))
                        {
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "启用备份谷歌内核包：" + chromeVer);
                            FileSystem.Rename(targetPackPath + chromeVer, targetPackPath);
                        }

                        LogManager.WriteLogEx(LOGLEVEL.INFO, "切换谷歌内核完成...");
                        ProcessUtil.StartProcess(Path.Combine(path, "Browser.TaxBrowser.exe"), "", false, false, true);
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the switch sets Base/ChromeChangeFailed to "1", and the
                        // browser is still restarted.
                        IniManager.WriteValue(Path.Combine(path, "Browser.ini"), "Base", "ChromeChangeFailed", "1");
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "切换谷歌内核异常：" + ex.Message + ex.StackTrace);
                        ProcessUtil.StartProcess(Path.Combine(path, "Browser.TaxBrowser.exe"), "", false, false, true);
                    }
                    // Exits whether the switch worked or not, so this mode never reaches the mutex
                    // or the WPF startup.
                    Environment.Exit(0);
                    return;
                }

                // Only the instance that creates this named mutex runs the normal update UI
                // through base.OnStartup.
                if (SingleInstance.CreateMutex("Browser.Update20220407"))
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, "启动更新...");
                    base.OnStartup(e);
                }
                else
                {
                    // 进程数(第一个启动情况下)
                    int processCount = 2;
                    if (Args.Length > 1 && Args[1] == "ShowWait")
                    {
                        // 相同进程数
                        int processLength = ProcessUtil.SameProcessSum("Browser.Update");
                        // The UI starts in wait mode only when SameProcessSum returns exactly 2;
                        // any other count exits.
                        if (processLength == processCount)
                        {
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "仅显示窗口...");
                            ShowWait = true;
                            base.OnStartup(e);
                        }
                        else
                        {
                            Environment.Exit(0);
                        }
                    }
                    else
                    {
                        Environment.Exit(0);
                    }
                }
            }
            catch (Exception x)
            {
                // The catch sets the log folder name to "Browser.Update" itself, because the
                // failure may have come before LogPath was set.
                LogManager.LogPath = Path.Combine(ProcessUtil.GetMainExePath(), "Logger", "Browser.Update");
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Browser.Update =>" + x.Message + x.StackTrace);
                // Exit code -1 separates an unexpected startup failure from the normal exits with
                // code 0.
                Environment.Exit(-1);
            }
        }
    }
}
