using Browser.ApiMedium;
using Browser.BrowserUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Helpers.Http;
using Browser.BrowserUI.Models;
using Browser.HttpServer.NamePipes;
using Browser.Utils.AssemblyEx;
using Browser.Utils.Proc;
using Browser.Utils.SysCommon;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Browser.TaxBrowser
{
    /// <summary>
    /// 财税浏览器：单实例，读取设置，选择平台，启动窗口在自己的 STA 线程上，由 BrowserApp 完成启动
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 调用 StartApp 后才赋值，ExitApp 只对启动过的浏览器执行
        /// </summary>
        private BrowserApp browserApp;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                // settings.json、ActionExtension 等相对路径都以程序目录为准
                Environment.CurrentDirectory = ProcessUtil.GetCurExePath();
                var settings = StartSettings.Load(Environment.CurrentDirectory);
                BrowserData.AppSettings = settings.AppSettings;
                BrowserData.UserDataBaseDir = settings.UserDataBaseDir;
                BrowserData.ProviderInfo = settings.ProviderInfo;
                BrowserData.Session = settings.Session;

                if (e.Args.Length > 0 && e.Args[0] == NamePipeServerHelper.HttpServerArg)
                {
                    // 转发进程：承载本地服务，浏览器全部关闭后退出
                    NamePipeHttpHelper.HttpThreadRun();
                    return;
                }

                var callArg = StartSettings.ParseCallArg(e.Args);
                var app = new BrowserApp(this);
                if (!SingleInstance.CreateMutex(app.InstanceAppName))
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, "浏览器已运行，转交启动参数后退出...");
                    if (callArg != null)
                    {
                        settings.HandOn(callArg);
                    }
                    Shutdown();
                    return;
                }

                if (BrowserData.AppSettings.ShowUIType.IsEmpty())
                {
                    var platformWindow = new PlatformSelectWindow();
                    platformWindow.ShowDialog();
                    if (platformWindow.IsClosed)
                    {
                        Shutdown();
                        return;
                    }
                    platformWindow.Close();
                    BrowserData.AppSettings = StartSettings.ReadAppSettings(Environment.CurrentDirectory);
                }
                ApiForCall.InitUrl(BrowserData.AppSettings.ApiEnvironment, BrowserData.AppSettings.ShowUIType);
                ApplyUISettings(BrowserData.AppSettings);

                DispatcherUnhandledException += (s, e1) => RecordCrash(e1.Exception, "DispatcherUnhandledException");
                AppDomain.CurrentDomain.UnhandledException += (s, e1) => RecordCrash(e1.ExceptionObject as Exception, "UnhandledException");

                ShowLoadingWindow(app);
                browserApp = app;
                if (browserApp.StartApp(e.Args) == 0 && callArg != null)
                {
                    Task.Run(() => settings.HandOn(callArg));
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "浏览器启动异常：" + ex.Message + ex.StackTrace);
                Shutdown();
            }
        }

        /// <summary>
        /// settings.json 里界面元素的显示设置（Visible、Hidden、Collapsed）写入界面模型，未设置的保持原样
        /// </summary>
        private static void ApplyUISettings(AppSetting settings)
        {
            var ui = UIViewModel.UIModel;
            ui.DownloadViewShow = ToVisibility(settings.DownloadViewShow, ui.DownloadViewShow);
            ui.BrowseHistoryViewShow = ToVisibility(settings.BrowseHistoryViewShow, ui.BrowseHistoryViewShow);
            ui.CollectBtnShow = ToVisibility(settings.CollectBtnShow, ui.CollectBtnShow);
            ui.CBtnShow = ToVisibility(settings.CBtnShow, ui.CBtnShow);
            ui.StatusBarShow = ToVisibility(settings.StatusBarShow, ui.StatusBarShow);
            ui.CustListBoxShow = ToVisibility(settings.CustListBoxShow, ui.CustListBoxShow);
            ui.TabMenuShow = UIViewModel._InitTabMenuShow = ToVisibility(settings.TabMenuShow, UIViewModel._InitTabMenuShow);
            ui.TabNavToolShow = UIViewModel._InitTabNavToolShow = ToVisibility(settings.TabNavToolShow, UIViewModel._InitTabNavToolShow);
        }

        private static Visibility ToVisibility(string value, Visibility def)
        {
            return !value.IsEmpty() && Enum.IsDefined(typeof(Visibility), value) ? (Visibility)Enum.Parse(typeof(Visibility), value) : def;
        }

        /// <summary>
        /// 启动窗口在自己的 STA 线程上显示，显示后放行 BrowserApp 的启动；窗口关闭时若没有主窗口（未启动成功）则退出程序
        /// </summary>
        private void ShowLoadingWindow(BrowserApp app)
        {
            var thread = new Thread(() =>
            {
                app.initWindow = new LoadingWindow();
                app.initWindow.Closed += (s, e) =>
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                    if (BrowserData.MainWindows.Count == 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(Shutdown));
                    }
                };
                app.initWindow.Show();
                app.InitStartSignal.Set();
                app.AfterNewSTA?.Invoke(Thread.CurrentThread.ManagedThreadId);
                System.Windows.Threading.Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 崩溃记录：本地库的崩溃次数与最后异常，再经财税公共插件上报服务器
        /// </summary>
        private void RecordCrash(Exception ex, string flag)
        {
            try
            {
                BrowserDbBusiness.WriteAppCrashLog(ex);
                HostInstances.TaxCommonHost.InvokeStaticMethod<object>(TaxCommonPlugin.CommonManagerId, "WriteCrashLogToServer", ex, flag, "财税浏览器", "", "", "");
            }
            catch (Exception e)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "记录崩溃信息异常：" + e.Message);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            browserApp?.ExitApp();
            SingleInstance.ReleaseMutex();
            base.OnExit(e);
        }
    }
}
