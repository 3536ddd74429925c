using Browser.Utils.SysCommon;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Browser.Update
{
    /// <summary>
    /// Interaction logic for LoadWindow.xaml
    /// 更新进度窗口：下载并安装 App.Args[0] 指定的升级包后重启浏览器；ShowWait 启动的第二个实例只显示等待
    /// </summary>
    public partial class LoadWindow : Window
    {
        public LoadWindow()
        {
            InitializeComponent();
            Loaded += LoadWindow_Loaded;
        }

        private void LoadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (App.ShowWait)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "等待更新完成...");
                HintText.Text = "正在更新浏览器，请稍候...";
                PercentText.Text = "";
                UpdateProgress.IsIndeterminate = true;
                Task.Run(() =>
                {
                    // 更新进程退出后只剩本进程
                    while (ProcessUtil.SameProcessSum("Browser.Update") > 1)
                    {
                        Thread.Sleep(1000);
                    }
                    Dispatcher.Invoke(Close);
                });
                return;
            }

            var worker = new UpdateWorker(ProcessUtil.GetMainExePath(), App.Args[0]);
            Task.Run(() =>
            {
                try
                {
                    SetProgress("正在下载更新包...", 10);
                    if (worker.DownloadPack())
                    {
                        SetProgress("正在关闭浏览器...", 40);
                        worker.CloseApps();
                        SetProgress("正在安装更新...", 60);
                        SetProgress(worker.Install() ? "更新完成，正在启动浏览器..." : "更新失败，正在启动浏览器...", 100);
                        worker.StartBrowser();
                    }
                    else
                    {
                        SetProgress("更新包下载失败", 100);
                        if (!ProcessUtil.Exist(App.BrowserName, false))
                        {
                            worker.StartBrowser();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "更新异常：" + ex.Message + ex.StackTrace);
                    worker.StartBrowser();
                }
                Thread.Sleep(1000);
                Dispatcher.Invoke(Close);
            });
        }

        /// <summary>
        /// 显示进度
        /// </summary>
        private void SetProgress(string msg, int value)
        {
            LogManager.WriteLogEx(LOGLEVEL.INFO, msg);
            Dispatcher.Invoke(() =>
            {
                HintText.Text = msg;
                UpdateProgress.Value = value;
                PercentText.Text = value + "%";
            });
        }
    }
}
