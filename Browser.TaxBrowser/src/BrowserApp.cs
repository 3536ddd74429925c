/*
 * Drives application startup for the desktop browser: global handlers log unhandled exceptions,
 * then RunApp waits for a start signal and runs initialization. Initialization checks for updates,
 * picks the IE and/or Chrome engine from settings and arguments, starts the local HTTP service and
 * loads navigation history, reporting progress on a loading window. Its integer result decides
 * what the loading window shows next: close it, offer a Chrome environment install with
 * reinstall/redownload fallbacks, or offer a restart after a service failure. Successful installs
 * and some exits relaunch the executable. The initialization and install steps write the flags
 * HasUpdateDiff, NeedUpdate and IsUpdateFirstOpen to INI files.
 */
using Browser.BrowserCore.Chrome;
using Browser.BrowserUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Helpers.Http;
using Browser.TaxBrowser;
using Browser.Utils.Business;
using Browser.Utils.Proc;
using Browser.Utils.SysCommon;
using Browser.Utils.SysCommon.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Browser.TaxBrowser
{
    /// <summary>
    /// Runs startup in a fixed order: StartApp installs the exception loggers, RunApp waits for
    /// InitStartSignal, and InitApp (or DoingInitApp) does the work. initWindow must be set by
    /// other code before RunApp reads it.
    /// </summary>
    public class BrowserApp
    {
        protected Application Current;
        protected Action BeforeRunApp;
        /// <summary>
        /// Optional hooks for subclasses or callers. When DoingInitApp is non-null it replaces
        /// InitApp entirely, and TaxMainWindow is not created; its return value goes through the
        /// same result branching in RunApp.
        /// </summary>
        protected internal Action<int> AfterNewSTA;
        protected Func<int> DoingInitApp;

        internal virtual string InstanceAppName
        {
            get
            {
                return "BrowserApp20220926";
            }
        }
        /// <summary>
        /// RunApp blocks on this until another thread sets it, then disposes it and sets the field
        /// to null, so it gates a single start only.
        /// </summary>
        protected internal ManualResetEvent InitStartSignal = new ManualResetEvent(false);
        /// <summary>
        /// Startup result: -999 before RunApp finishes init, then 0 for success, -1 when an update
        /// was launched, 1 when the required Chrome environment is missing, 2 when the local HTTP
        /// service failed.
        /// </summary>
        internal int initDone = -999;
        /// <summary>
        /// Loading window whose view model is changed from both the UI thread and background
        /// install tasks.
        /// </summary>
        internal LoadingWindow initWindow;

        public BrowserApp(Application current)
        {
            this.Current = current;
        }

        public virtual int StartApp(string[] Args)
        {
            // Registered before RunApp so failures during initialization are logged too. Each
            // handler has its own try/catch so an error while building the message is logged
            // instead of escaping the handler.
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler((sender1, e1) =>
            {
                try
                {
                    string postExtra = "";
                    try
                    {
                        // Only for messages containing this quota text is the registry limit value
                        // read and appended to the log line; a failure reading it is ignored and
                        // logging proceeds with an empty extra.
                        if (e1.Exception.Message.Contains("配额不足"))
                        {
                            postExtra = Browser.Utils.RegistryUtil.RegistryUtil.GetUSERPostMessageLimit();
                        }
                    }
                    catch { }
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "DispatcherUnhandledException=>" + e1.Exception.Message + postExtra + e1.Exception.Source + e1.Exception.StackTrace);
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "DispatcherUnhandledException异常=>" + e.Message + e.Source + e.StackTrace);
                }
            }
            );

            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((sender1, e1) =>
            {
                try
                {
                    Exception ex = e1.ExceptionObject as Exception;
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "UnhandledException=>" + ex.Message + ex.Source + ex.StackTrace);
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "UnhandledException异常=>" + e.Message + e.Source + e.StackTrace);
                }
            });

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>((s1, e1) =>
            {
                try
                {
                    Exception ex = e1.Exception;
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "UnobservedTaskException=>" + ex.Message + ex.Source + ex.StackTrace);
                }
                catch (Exception e)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "UnobservedTaskException异常=>" + e.Message + e.Source + e.StackTrace);
                }
            });

            return RunApp(Args);
        }

        protected virtual int RunApp(string[] args)
        {
            // BeforeRunApp runs before the wait, so anything it does happens before initialization
            // is allowed to start.
            BeforeRunApp?.Invoke();

            this.InitStartSignal.WaitOne();
            this.InitStartSignal.Dispose();
            this.InitStartSignal = null;

            // With no DoingInitApp, InitApp runs and only a result of 0 opens TaxMainWindow; -1, 1
            // and 2 leave only the loading window.
            if (DoingInitApp == null)
            {
                initDone = InitApp(args);
                if (initDone == 0)
                {
                    //别去掉
                    SetRateProgress(new LoadingWindowViewModel("初始化完成！浏览器即将运行...", 100));


                    Window mainWindow = new TaxMainWindow();
                    mainWindow.Show();
                    mainWindow.Activate();
                }
            }
            else
            {
                initDone = DoingInitApp();
            }

            // The close control is made visible before branching, so the user can dismiss the
            // loading window in cases 1 and 2 while buttons are shown.
            initWindow.InitViewModel.CloseShow = Visibility.Visible;

            // Covers 0 (main window already shown) and -1 (update program launched). Close is
            // posted with BeginInvoke because this method may run off the window's thread.
            if (initDone <= 0)
            {
                //关闭启动窗口
                initWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    initWindow.Close();
                }));
            }
            else if (initDone == 1)
            {
                // Captured by the install handler below; the first failed install clears it so the
                // reinstall/redownload buttons are offered.
                var reTry = true;

                // An empty hint leaves the text InitApp set (for example the not-installed
                // message) on screen, because SetRateProgress copies only non-empty hints; only
                // the percent changes to 100.
                SetRateProgress(new LoadingWindowViewModel("", 100));
                initWindow.InitViewModel.PercentVisibility = Visibility.Hidden;

                //处理按钮事件
                initWindow.BtnClickHandler = new Action(() =>
                {
                    initWindow.InitViewModel.BtnVisibility = Visibility.Collapsed;
                    initWindow.InitViewModel.BtnDoVisibility = Visibility.Collapsed;
                    initWindow.InitViewModel.CloseShow = Visibility.Collapsed;

                    SetRateProgress(new LoadingWindowViewModel("Chrome环境安装中，请稍候...", 0, true));

                    Task.Run(() =>
                    {
                        // 安装依赖环境
                        if (!BrowserData.AppSettings.CeflibUrl.IsEmpty())
                        {
                            string error = null;
                            //安装环境前，先kill robot等其他打开浏览器
                            if (ProcessUtil.Exist("Browser.Robot"))
                            {
                                LogManager.Info("Robot存在，未避免安装谷歌冲突，Kill掉");
                                ProcessUtil.Kill("Browser.Robot");
                                System.Threading.Thread.Sleep(2000);
                            }

                            // Timeout is 5 * 60 * 1000 = 300000 ms, i.e. five minutes. On success
                            // CeflibSuccess relaunches and exits the process, so the return after
                            // it is only reached if that call returns.
                            if (DependHelper.LoadAndInstallEnv(BrowserData.AppSettings.CeflibUrl, out error, 5 * 60 * 1000))
                            {
                                //初始化Chrome环境
                                CeflibSuccess();
                                return;
                            }
                            else
                            {
                                // On the first failure, the install button's handler is replaced
                                // with a reinstall action and a second redownload button is added,
                                // and this task returns without showing the final failure message.
                                if (reTry)
                                {
                                    reTry = false;
                                    LogManager.WriteLogEx(LOGLEVEL.WARN, "启动页安装Chrome环境失败：" + error);
                                    SetRateProgress(new LoadingWindowViewModel("Chrome环境安装失败，请选择重试操作...", 100, true));

                                    initWindow.InitViewModel.CloseShow = Visibility.Visible;

                                    //处理按钮事件
                                    initWindow.BtnClickHandler = new Action(() =>
                                    {
                                        LogManager.Info("Chrome环境开始重新安装...");
                                        initWindow.InitViewModel.BtnVisibility = Visibility.Collapsed;
                                        initWindow.InitViewModel.BtnDoVisibility = Visibility.Collapsed;
                                        initWindow.InitViewModel.CloseShow = Visibility.Collapsed;

                                        SetRateProgress(new LoadingWindowViewModel("Chrome环境重新安装中，请稍候...", 0, true));
                                        Task.Run(() =>
                                        {
                                            try
                                            {
                                                //文件已经下载好，重新解压即可
                                                if (DependHelper.RetryUnZip(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cysalia", DependHelper.CeflibPath + (DependHelper.CeflibVersion == 84 ? "" : DependHelper.CeflibVersion.ToString()) + ".zip")))
                                                {
                                                    CeflibSuccess();
                                                }
                                                else
                                                {
                                                    // error still holds the message from the first
                                                    // download attempt, since RetryUnZip does not set
                                                    // it.
                                                    LogManager.WriteLogEx(LOGLEVEL.WARN, "Chrome环境重新安装失败：" + error);
                                                    SetRateProgress(new LoadingWindowViewModel("Chrome环境重新安装失败，无法正常启动浏览器...", 100, true));
                                                    initWindow.InitViewModel.CloseShow = Visibility.Visible;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                LogManager.Error("Chrome环境重新安装异常", e);
                                                SetRateProgress(new LoadingWindowViewModel("Chrome环境重新安装异常，无法正常启动浏览器...", 100, true));
                                                initWindow.InitViewModel.CloseShow = Visibility.Visible;
                                            }
                                        });
                                    });
                                    //处理按钮事件
                                    initWindow.BtnDoClickHandler = new Action(() =>
                                    {
                                        LogManager.Info("Chrome环境开始重新下载...");
                                        initWindow.InitViewModel.BtnVisibility = Visibility.Collapsed;
                                        initWindow.InitViewModel.BtnDoVisibility = Visibility.Collapsed;
                                        initWindow.InitViewModel.CloseShow = Visibility.Collapsed;

                                        SetRateProgress(new LoadingWindowViewModel("Chrome环境重新下载中，请稍候...", 0, true));
                                        Task.Run(() =>
                                        {
                                            //删除已下载压缩包
                                            var file = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cysalia", DependHelper.CeflibPath + (DependHelper.CeflibVersion == 84 ? "" : DependHelper.CeflibVersion.ToString()) + ".zip");
                                            if (File.Exists(file))
                                            {
                                                LogManager.Info("删除错误压缩包：" + file);
                                                File.Delete(file);
                                            }

                                            // Same five-minute limit as the first attempt. A
                                            // failure here is final: no further buttons are
                                            // offered.
                                            if (DependHelper.LoadAndInstallEnv(BrowserData.AppSettings.CeflibUrl, out error, 5 * 60 * 1000))
                                            {
                                                CeflibSuccess();
                                            }
                                            else
                                            {
                                                LogManager.WriteLogEx(LOGLEVEL.WARN, "Chrome环境重新下载失败：" + error);
                                                SetRateProgress(new LoadingWindowViewModel("Chrome环境重新下载失败，无法正常启动浏览器...", 100, true));
                                                initWindow.InitViewModel.CloseShow = Visibility.Visible;
                                            }
                                        });
                                    });

                                    // Labels are set after both handlers are assigned, so a click
                                    // on either new button finds its handler in place.
                                    initWindow.InitViewModel.BtnContent = "重新安装";
                                    initWindow.InitViewModel.BtnVisibility = Visibility.Visible;
                                    initWindow.InitViewModel.BtnDoContent = "重新下载";
                                    initWindow.InitViewModel.BtnDoVisibility = Visibility.Visible;

                                    return;
                                }
                            }
                        }

                        // Reached when CeflibUrl is empty, or when an install failure finds reTry
                        // already cleared.
                        SetRateProgress(new LoadingWindowViewModel("Chrome环境安装失败，无法正常启动浏览器...", 100, true));
                        initWindow.InitViewModel.CloseShow = Visibility.Visible;
                    });
                });
                // Until the user clicks Install nothing is downloaded; RunApp returns 1 right
                // after showing this button.
                initWindow.InitViewModel.BtnContent = "安装";
                initWindow.InitViewModel.BtnVisibility = Visibility.Visible;
            }
            else if (initDone == 2)
            {
                // Result 2: InitApp has already released the single-instance mutex before
                // returning.
                SetRateProgress(new LoadingWindowViewModel("本地服务启动异常，可尝试重启浏览器或重启电脑再打开", 100, true));
                initWindow.InitViewModel.PercentVisibility = Visibility.Hidden;

                //服务异常，重启应用
                initWindow.BtnClickHandler += new Action(() =>
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "本地服务启动异常，自动重启浏览器");

                    Process.Start(System.Windows.Forms.Application.ExecutablePath);
                    Environment.Exit(0);
                });
                initWindow.InitViewModel.BtnContent = "重启浏览器";
                initWindow.InitViewModel.BtnVisibility = Visibility.Visible;
            }
            // Callers get the raw result; only 0 means the main window is running.
            return initDone;
        }

        /// <summary>
        /// Ceflib成功安装，下载差量包，关闭当前浏览器，重启
        /// </summary>
        private void CeflibSuccess()
        {
            //初始化下载增量包
            if (DependHelper.LoadAndInstallDiff(BrowserData.AppSettings.CeflibUrl))
            {
                // Same flag that InitApp checks, so a successful diff install here is not repeated
                // after the restart.
                IniManager.WriteValue(ProcessUtil.GetCurExePath() + @"\RpaConfig.ini", "Chrome", "HasUpdateDiff", "1");
            }

            SetRateProgress(new LoadingWindowViewModel("Chrome环境安装成功，请关闭当前界面后重启浏览器...", 100, true));
            initWindow.InitViewModel.CloseShow = Visibility.Visible;

            LogManager.WriteLogEx(LOGLEVEL.ERROR, "Chrome环境安装成功，即将自动重启浏览器");
            Process.Start(System.Windows.Forms.Application.ExecutablePath);
            Environment.Exit(0);
        }

        /// <summary>
        /// Returns -1 if an update was launched, 1 if Chrome is the default engine but unavailable,
        /// 2 if the HTTP service failed, 0 otherwise. Progress moves 10, 20, 40, 50, 60, 70
        /// percent; RunApp adds 100 on success.
        /// </summary>
        protected virtual int InitApp(string[] args)
        {
            // The market API base URL is set before the update check, which runs next.
            CyroriaApiEnvironment.MarketBaseUrl = CyroriaApiEnvironment.ToMarketAPIUrl(BrowserData.AppSettings.ApiEnvironment);
            //检查升级
            SetRateProgress(new LoadingWindowViewModel("检查更新...", 10));
            if (CheckAndUpdate())
            {
                return -1;
            }

            //解析启动参数
            SetRateProgress(new LoadingWindowViewModel("读取进程参数...", 20));
            // A fourth argument overrides the settings: dual-browser display is turned off and "2"
            // selects Chrome, any other non-empty value selects IE. Example: args
            // {"a","b","c","1"} gives IE only.
            if (args.Length > 3 && !args[3].IsEmpty())
            {
                BrowserData.AppSettings.Show2Browser = "0";
                if (args[3] == "2")
                {
                    BrowserData.AppSettings.DefaultBrowser = "Chrome";
                }
                else
                {
                    BrowserData.AppSettings.DefaultBrowser = "IE";
                }
            }

            // IE is prepared when both engines are shown or Chrome is not the default; an IE setup
            // error is logged and startup continues.
            if (BrowserData.AppSettings.Show2Browser == "1" || BrowserData.AppSettings.DefaultBrowser != "Chrome")
            {
                SetRateProgress(new LoadingWindowViewModel("初始化IE环境...", 40));
                try
                {
                    //IE环境
                    BrowserEnv.SetIEEnv(Device.Instance.LocalIEVersion);
                }
                catch (Exception e)
                {
                    LogManager.Error("初始化IE环境异常", e);
                }
            }

            // Chrome is prepared when both engines are shown or Chrome is the default, so with
            // Show2Browser "1" both branches run.
            if (BrowserData.AppSettings.Show2Browser == "1" || BrowserData.AppSettings.DefaultBrowser == "Chrome")
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "检查Chrome依赖环境...");
                int chromeEnvStatus = BrowserData.CheckUseChrome();
                // Status 0 means usable. A non-zero status aborts startup only when Chrome is the
                // default; with dual display and IE default the method carries on without Chrome.
                if (chromeEnvStatus == 0)
                {
                    //增量包检测
                    if (IniManager.GetStringValue(ProcessUtil.GetCurExePath() + @"\RpaConfig.ini", "Chrome", "HasUpdateDiff", "") != "1")
                    {
                        if (DependHelper.LoadAndInstallDiff(BrowserData.AppSettings.CeflibUrl))
                        {
                            IniManager.WriteValue(ProcessUtil.GetCurExePath() + @"\RpaConfig.ini", "Chrome", "HasUpdateDiff", "1");
                        }
                    }

                    SetRateProgress(new LoadingWindowViewModel("初始化Chrome环境...", 50));

                    //初始化Chrome环境，只需要在主线程里处理
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(DependHelper.ResolverCeflibPath);

                    BrowserEnv.InitCookieSync();

                    string chromeAccessibility = IniManager.GetStringValue(ProcessUtil.GetCurExePath() + @"\RpaConfig.ini", "Chrome", "ChromeAccessibility", "");
                    // Cache use comes from the main config file while the accessibility flag comes
                    // from RpaConfig.ini next to the executable; each is on only for the exact
                    // value "1".
                    BrowserEnv.SetChromeEnv(
                       IniManager.GetStringValue(BrowserData.ExeConfigPath, "Chrome", "UseCache", "") == "1",
                        chromeAccessibility == "1");
                }
                else
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Chrome依赖包未安装...");
                    if (BrowserData.AppSettings.DefaultBrowser == "Chrome")
                    {
                        // Status 2 gets a version message; every other non-zero status is treated
                        // as not installed. Both hint fields are set directly so RunApp's
                        // empty-hint update keeps them.
                        if (chromeEnvStatus == 2)
                        {
                            initWindow.InitViewModel.InitHint = "Chrome版本不符合要求，无法默认启动为Chrome内核";
                            initWindow.InitViewModel.InitHintNew = "Chrome版本不符合要求，无法默认启动为Chrome内核";
                        }
                        else
                        {
                            initWindow.InitViewModel.InitHint = "Chrome环境未安装，无法默认启动为Chrome内核";
                            initWindow.InitViewModel.InitHintNew = "Chrome环境未安装，无法默认启动为Chrome内核";
                        }
                        initWindow.InitViewModel.PercentVisibility = Visibility.Hidden;

                        // RunApp turns this into the Install button flow.
                        return 1;
                    }
                }
            }
            //启动本地服务
            try
            {
                SetRateProgress(new LoadingWindowViewModel("启动本地服务...", 60));
                HttpServerHelper.Run(BrowserData.AppSettings.Url, BrowserData.AppSettings.Port);
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "Http服务启动异常：" + e.Message + e.StackTrace);

                initWindow.InitViewModel.InitHint = "本地服务启动异常，请重新启动";
                initWindow.InitViewModel.InitHintNew = "本地服务启动异常，请重新启动";
                // The single-instance mutex is released here, ahead of the restart that the case-2
                // button performs.
                SingleInstance.ReleaseMutex();
                return 2;
            }

            SetRateProgress(new LoadingWindowViewModel("初始化导航栏历史...", 70));
            //初始化导航栏历史
            BrowserEnv.InitPageHistory();

            return 0;
        }

        /// <summary>
        /// Shutdown: signals waiting threads, closes the browser and stops the HTTP service; any
        /// error is logged so the relaunch check below still runs.
        /// </summary>
        public virtual void ExitApp()
        {
            try
            {
                BrowserEnv.OtherThreadDisposed.Set();
                BrowserEnv.ExitBrowser(true);

                HttpServerHelper.Stop();
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "ExitApp=>" + e.Message + e.Source + e.StackTrace);
            }

            // When BrowserData.UserClose is 2 a new instance of the executable is started after
            // cleanup.
            if (BrowserData.UserClose == 2)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "即将自动重启浏览器");
                Process.Start(System.Windows.Forms.Application.ExecutablePath);
            }
        }

        /// <summary>
        /// Returns true only when the update program was launched. Any exception returns false so
        /// startup continues without updating.
        /// </summary>
        internal static bool CheckAndUpdate()
        {
            try
            {
                //解决个别主机Chrome启动失败Down包被杀，导致升级失败
                AppUpgrade.UpdateExeUpgrade();

                // A "0" flag skips the check for one start only, because the flag is rewritten to
                // "1" below. Example: flag "0" means no check, then flag "1", so the next start
                // checks again.
                if (IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "NeedUpdate", "") != "0")
                {
                    var model = AppUpgrade.CheckUpgrade(Device.Instance.BrowserVersion);
                    // Code 0 means an update is required. Both flags are cleared before the update
                    // program starts.
                    if (model.Code == 0)
                    {
                        LogManager.WriteLogEx(LOGLEVEL.ERROR, "当前版本需要更新....");
                        //更新时先改下需要强制更新的标识位，以免Robot拖后下载成功还带动打开浏览器
                        IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "NeedUpdate", "0");
                        IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "IsUpdateFirstOpen", "0");

                        AppUpgrade.RunUpdateExe(true);
                        return true;
                    }
                }
                // Reached when no update is needed or the check was skipped.
                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "NeedUpdate", "1");
                return false;
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "检查升级异常：" + e.Message + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Hints are copied only when non-empty, so passing "" keeps the current text. They are
        /// assigned on the calling thread, while the percent is marshalled to the window's
        /// dispatcher with a blocking Invoke.
        /// </summary>
        protected void SetRateProgress(LoadingWindowViewModel initModel)
        {
            if (initModel == null) return;

            if (!initModel.InitHint.IsEmpty())
            {
                initWindow.InitViewModel.InitHint = initModel.InitHint;
            }
            if (!initModel.InitHintNew.IsEmpty())
            {
                initWindow.InitViewModel.InitHintNew = initModel.InitHintNew;
            }

            //ui线程也会卡顿，和Resource等加载和计算有关
            initWindow.Dispatcher.Invoke(new Action(() =>
            {
                // Invoke waits for the UI thread, so a busy UI thread delays the caller, including
                // background install tasks.
                initWindow.InitViewModel.InitPercent = initModel.InitPercent;
            }));
        }
    }
}
