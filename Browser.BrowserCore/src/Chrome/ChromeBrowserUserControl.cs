using Browser.BrowserCore.Models;
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Windows.Forms;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// Chrome 内核浏览器控件（CefSharp）
    /// </summary>
    public class ChromeBrowserUserControl : BrowserUserControl, IKeyboardHandler
    {
        private readonly ChromiumWebBrowser browser;
        private readonly ChromeDownloadHandler downloadHandler;

        /// <summary>
        /// F5 是否刷新
        /// </summary>
        private readonly bool canF5;

        /// <summary>
        /// 当前页面有登录框：离开前读取填写的账号，到新页面后提示保存
        /// </summary>
        private bool hasLoginForm;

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
                //记住密码、自动填充：页面脚本经绑定对象报告登录框
                if (e.Frame.IsMain)
                {
                    if (hasLoginForm)
                    {
                        OnRememberAccount();
                    }
                    hasLoginForm = false;
                    browser.ExecuteScriptAsync(ChromeLoginForm.Script);
                }
            };
            browser.FrameLoadStart += (s, e) =>
            {
                if (e.Frame.IsMain)
                {
                    BaseBrowser.LoadStartScripts(e.Url).ForEach(js => e.Frame.ExecuteJavaScriptAsync(js));
                }
            };
            browser.MouseWheel += (s, e) =>
            {
                if ((ModifierKeys & Keys.Control) != 0 && e.Delta != 0 && OnPageZoomLevel(Math.Sign(e.Delta)) && e is HandledMouseEventArgs handled)
                {
                    handled.Handled = true;
                }
            };
            browser.JavascriptObjectRepository.Register(ChromeLoginForm.Name, new ChromeLoginForm(found => hasLoginForm = found, OnAutoFillAccount, () => BaseBrowser.LocationURL), true);
            browser.DownloadHandler = downloadHandler;
            browser.RequestHandler = new ChromeRequestHandler(this);
            browser.KeyboardHandler = this;
        }

        /// <summary>
        /// 页面导航前（程序的与页面自己的），返回 true 取消导航
        /// </summary>
        internal bool BeforeBrowse(string url)
        {
            if (OnBeforeNavigate(url))
            {
                return true;
            }
            if (hasLoginForm)
            {
                OnPreRememberAccount(url);
            }
            return false;
        }

        /// <summary>
        /// 按下、松开 Ctrl 时报告（Ctrl+滚轮缩放）
        /// </summary>
        public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            if (windowsKeyCode == (int)Keys.ControlKey && (type == KeyType.RawKeyDown || type == KeyType.KeyUp))
            {
                OnCtrlKeyChanged(type == KeyType.RawKeyDown);
            }
            return false;
        }

        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            return false;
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
