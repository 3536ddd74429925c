using System;
using System.Windows.Forms;

namespace Browser.BrowserCore.IE
{
    /// <summary>
    /// IE 内核浏览器控件（WinForms WebBrowser）
    /// </summary>
    public class IEBrowserUserControl : BrowserUserControl
    {
        private readonly WebBrowser webBrowser;

        /// <summary>
        /// 静默模式：不弹出脚本错误等对话框
        /// </summary>
        public bool IsSilent
        {
            get { return webBrowser.ScriptErrorsSuppressed; }
            set { webBrowser.ScriptErrorsSuppressed = value; }
        }

        public IEBrowserUserControl()
        {
            webBrowser = new WebBrowser { Dock = DockStyle.Fill };
            Controls.Add(webBrowser);
            BaseBrowser = new IEBaseBrowser(this, webBrowser);
        }

        public override void InitBrowserEvents()
        {
            webBrowser.Navigating += WebBrowser_Navigating;
            webBrowser.Navigated += WebBrowser_Navigated;
            webBrowser.DocumentTitleChanged += (s, e) => OnTitleChange(webBrowser.DocumentTitle);
            webBrowser.StatusTextChanged += (s, e) => OnStatusChanged(null, null, webBrowser.StatusText);
            webBrowser.CanGoBackChanged += (s, e) => OnStatusChanged(null, webBrowser.CanGoBack, null);
            webBrowser.CanGoForwardChanged += (s, e) => OnStatusChanged(webBrowser.CanGoForward, null, null);
            webBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;
            webBrowser.NewWindow += WebBrowser_NewWindow;
        }

        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // 只处理页面本身的导航，框架内的导航不处理
            if (!string.IsNullOrEmpty(e.TargetFrameName))
            {
                return;
            }
            if (OnBeforeNavigate(e.Url.ToString()))
            {
                e.Cancel = true;
                return;
            }
            OnIconChange(null, true);
        }

        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (e.Url != webBrowser.Url)
            {
                return;
            }
            OnAddressChange(e.Url.ToString());
        }

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // 框架的加载完成也会触发，只处理页面本身
            if (e.Url != webBrowser.Url)
            {
                return;
            }
            var url = e.Url.ToString();
            OnIconChange(GetIconUrl(), false);
            OnStatusChanged(webBrowser.CanGoForward, webBrowser.CanGoBack, null);

            //内核互通
            var cookies = webBrowser.Document?.Cookie;
            if (!string.IsNullOrEmpty(cookies))
            {
                IEUtil.SyncCookiesHandle?.Invoke(url, cookies);
            }

            OnDocumentComplete(url);
        }

        private void WebBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 新窗口在新页签中打开；地址取点击的链接，没有时取状态栏显示的地址
            e.Cancel = true;
            var url = webBrowser.Document?.ActiveElement?.GetAttribute("href");
            if (string.IsNullOrEmpty(url))
            {
                url = webBrowser.StatusText;
            }
            OnNewWindow(url);
        }

        /// <summary>
        /// 页面图标：页面声明的 icon，否则为站点根目录下的 favicon.ico
        /// </summary>
        private string GetIconUrl()
        {
            var url = webBrowser.Url;
            var siteIcon = SiteIconUrl(url?.ToString());
            if (siteIcon != null && webBrowser.Document != null)
            {
                foreach (HtmlElement link in webBrowser.Document.GetElementsByTagName("link"))
                {
                    var href = link.GetAttribute("href");
                    if ((link.GetAttribute("rel") ?? "").ToLower().Contains("icon") && !string.IsNullOrEmpty(href))
                    {
                        return new Uri(url, href).ToString();
                    }
                }
            }
            return siteIcon;
        }
    }
}
