using Browser.BrowserCore;
using Browser.BrowserCore.AllEventArgs;
using Browser.BrowserCore.Models;
using Browser.BrowserUI;
using Browser.BrowserUI.Downloads;
using Browser.BrowserUI.Tabs;
using Browser.TaxCommon.Downloads;
using Browser.Utils.Files;
using Browser.Utils.SysCommon;
using System.IO;

namespace Browser.TaxBrowser
{
    /// <summary>
    /// 财税浏览器主窗口：每个新标签接上下载处理与财税公共插件
    /// </summary>
    public class TaxMainWindow : MainWindow
    {
        public TaxMainWindow()
        {
            TaxCommonPlugin.JoinWindow(this, WinContent);
        }

        protected override TabView InitTabView(string url, CysaliaBrowserType browserType)
        {
            return JoinTab(base.InitTabView(url, browserType));
        }

        protected override TabView InitTabView(string url, BrowserContainer browser)
        {
            return JoinTab(base.InitTabView(url, browser));
        }

        private TabView JoinTab(TabView view)
        {
            view.BeforeDownload += TabView_BeforeDownload;
            view.Downloading += TabView_Downloading;
            TaxCommonPlugin.JoinTab(view);
            return view;
        }

        /// <summary>
        /// 下载开始前（内核线程）：按设置询问保存位置（新建下载任务窗口），确定后登记到下载列表；取消则不下载
        /// </summary>
        private DownloadResult TabView_BeforeDownload(TabView view, Download_EventArgs e)
        {
            return Dispatcher.Invoke(() =>
            {
                var model = e.downloadModel;
                var fileName = Path.GetFileName(model.FullPath);
                var result = new DownloadResult { IsCancel = true };
                if (!IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsAskedSaveFilePathBeforeDownload", "true").ToBool())
                {
                    var dir = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsUsedCustomDownloadPath", "false").ToBool()
                        ? IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "CustomDownloadPath", KnownFolder.DefDownloadsPath())
                        : KnownFolder.DefDownloadsPath();
                    model.FullPath = FileUtil.GetNewPathForDupes(Path.Combine(dir, fileName));
                    DownloadTool.GetInstance().BeginDownloadFile(model);
                    return new DownloadResult { FullPath = model.FullPath };
                }
                var window = new NewDownloadWindow(model.Url, fileName, FileUtil.ConvertFileSize(model.TotalBytes)) { Owner = this };
                window.DownloadButtionDidClickedHandler = (path, isOpen) =>
                {
                    model.FullPath = path;
                    model.IsOpenWhenDownloaded = isOpen;
                    DownloadTool.GetInstance().BeginDownloadFile(model);
                    result = new DownloadResult { FullPath = path };
                };
                window.ShowDialog();
                return result;
            });
        }

        /// <summary>
        /// 下载进度（内核线程）：交给下载列表；列表中已没有（已取消）的下载让内核取消
        /// </summary>
        private DownloadResult TabView_Downloading(TabView view, Download_EventArgs e)
        {
            var inList = Dispatcher.Invoke(() => DownloadTool.GetInstance().DownloadFile(e.downloadModel));
            return new DownloadResult { FullPath = e.downloadModel.FullPath, IsCancel = !inList };
        }
    }
}
