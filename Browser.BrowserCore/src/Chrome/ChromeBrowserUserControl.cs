using Browser.BrowserCore.Models;
using CefSharp.WinForms;
using System.Windows.Forms;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// Chrome 内核浏览器控件（CefSharp）
    /// </summary>
    public class ChromeBrowserUserControl : BrowserUserControl
    {
        private readonly ChromiumWebBrowser browser;
        private readonly ChromeDownloadHandler downloadHandler;

        /// <summary>
        /// F5 是否刷新
        /// </summary>
        private readonly bool canF5;

        /// <param name="url">初始地址</param>
        /// <param name="canF5">F5 是否刷新</param>
        /// <param name="clearRightKey">是否去掉右键菜单（内核本身不显示右键菜单时无需处理）</param>
        public ChromeBrowserUserControl(string url, bool canF5, bool clearRightKey)
        {
            this.canF5 = canF5;
            browser = new ChromiumWebBrowser(url ?? "") { Dock = DockStyle.Fill };
            Controls.Add(browser);
            BaseBrowser = new ChromeBaseBrowser(this, browser);
            downloadHandler = new ChromeDownloadHandler(OnBeforeDownload, OnDownloading);
        }

        public override void InitBrowserEvents()
        {
            browser.AddressChanged += (s, e) => OnAddressChange(e.Address);
            browser.TitleChanged += (s, e) => OnTitleChange(e.Title);
            browser.StatusMessage += (s, e) => OnStatusChanged(null, null, e.Value);
            browser.LoadingStateChanged += (s, e) =>
            {
                OnIconChange(e.IsLoading ? null : SiteIconUrl(browser.Address), e.IsLoading);
                OnStatusChanged(e.CanGoForward, e.CanGoBack, null);
            };
            browser.FrameLoadEnd += (s, e) =>
            {
                ChromeSettings.SyncCookies(e.Url);
                OnDocumentComplete(e.Url);
            };
            browser.DownloadHandler = downloadHandler;
        }

        /// <summary>
        /// 导航前事件，返回 true 取消导航
        /// </summary>
        internal bool CancelNavigate(string url)
        {
            return OnBeforeNavigate(url);
        }

        public override void OnCanceledDownload(DownloadModel model)
        {
            downloadHandler.Cancel(model.Id);
        }

        public override void OnPausedDownload(DownloadModel model)
        {
            downloadHandler.Pause(model.Id);
        }

        public override void OnResumeDownload(DownloadModel model)
        {
            downloadHandler.Resume(model.Id);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F5 刷新，Shift+F5 忽略缓存刷新
            if ((keyData & Keys.KeyCode) == Keys.F5)
            {
                if (canF5)
                {
                    BaseBrowser.Refresh(keyData == (Keys.F5 | Keys.Shift));
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
