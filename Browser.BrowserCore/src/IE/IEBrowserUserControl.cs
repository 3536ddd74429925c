using Browser.BrowserCore.AllEventArgs;
using Browser.BrowserCore.Models;
using Browser.Utils.SysCommon;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Browser.BrowserCore.IE
{
    /// <summary>
    /// IE 内核浏览器控件（WinForms WebBrowser）
    /// </summary>
    public class IEBrowserUserControl : BrowserUserControl
    {
        private readonly WebBrowser webBrowser;
        private readonly IEDownloadHandler downloadHandler;

        /// <summary>
        /// 为带上 UserAgent 重新发起的导航地址
        /// </summary>
        private Uri userAgentNavigation;

        /// <summary>
        /// 当前页面有登录框：离开前读取填写的账号，到新页面后提示保存
        /// </summary>
        private bool hasLoginForm;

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
            downloadHandler = new IEDownloadHandler(OnBeforeDownload, OnDownloading);
            webBrowser = new IEWebBrowser(downloadHandler) { Dock = DockStyle.Fill };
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
            // 为带上 UserAgent 重新发起的导航已处理过
            if (e.Url == userAgentNavigation)
            {
                userAgentNavigation = null;
                OnIconChange(null, true);
                return;
            }
            if (OnBeforeNavigate(e.Url.ToString()))
            {
                e.Cancel = true;
                return;
            }
            if (hasLoginForm)
            {
                OnPreRememberAccount(e.Url.ToString());
            }
            // 设置了 UserAgent 或请求带浏览器标记时，取消后带上 UserAgent 请求头重新导航
            var userAgent = e.Url.Scheme.StartsWith("http") ? RequestUserAgent(e.Url.ToString(), DefaultUserAgent()) : null;
            if (userAgent != null)
            {
                e.Cancel = true;
                userAgentNavigation = e.Url;
                webBrowser.Navigate(e.Url, "", null, "User-Agent: " + userAgent + "\r\n");
                return;
            }
            OnIconChange(null, true);
        }

        /// <summary>
        /// IE 默认的 UserAgent；读取失败时为空
        /// </summary>
        private static string DefaultUserAgent()
        {
            try
            {
                var userAgent = new StringBuilder(512);
                var size = userAgent.Capacity;
                return ObtainUserAgentString(0, userAgent, ref size) == 0 ? userAgent.ToString() : "";
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "读取IE UserAgent失败：" + ex.Message);
                return "";
            }
        }

        [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
        private static extern int ObtainUserAgentString(int dwOption, StringBuilder pcszUAOut, ref int cbSize);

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

        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (e.Url != webBrowser.Url)
            {
                return;
            }
            OnAddressChange(e.Url.ToString());
            // 页面开始加载时执行的脚本
            foreach (var js in BaseBrowser.LoadStartScripts(e.Url.ToString()))
            {
                webBrowser.Document?.InvokeScript("eval", new object[] { js });
            }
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

            //记住密码、自动填充
            if (hasLoginForm)
            {
                OnRememberAccount();
            }
            hasLoginForm = WatchLoginForm(e.Url);
        }

        /// <summary>
        /// 页面上第一个密码框与它前面最近的文本框为登录框：它们获得焦点时报告自动填充；没有登录框时报告 null
        /// </summary>
        private bool WatchLoginForm(Uri url)
        {
            var inputs = webBrowser.Document?.GetElementsByTagName("input").Cast<HtmlElement>().ToList();
            var password = inputs?.FirstOrDefault(a => (a.GetAttribute("type") ?? "").ToLower() == "password");
            var username = password == null ? null : inputs.TakeWhile(a => a != password)
                .LastOrDefault(a => new[] { "", "text", "email", "tel" }.Contains((a.GetAttribute("type") ?? "").ToLower()));
            if (username == null)
            {
                OnAutoFillAccount(null);
                return false;
            }
            username.GotFocus += (s, e) => OnAutoFillAccount(LoginForm(url, "text", username, password));
            password.GotFocus += (s, e) => OnAutoFillAccount(LoginForm(url, "password", username, password));
            return true;
        }

        private static AutoFillAccount_EventArgs LoginForm(Uri url, string nodeType, HtmlElement username, HtmlElement password)
        {
            return new AutoFillAccount_EventArgs { FrameName = "", Host = url.Host, NodeType = nodeType, UsernameQuery = InputQuery(username), PasswordQuery = InputQuery(password) };
        }

        /// <summary>
        /// 输入框的属性选择器（input[...] 中的部分）：按 id，其次 name，否则 type
        /// </summary>
        private static string InputQuery(HtmlElement input)
        {
            if (!string.IsNullOrEmpty(input.Id))
            {
                return "id=\"" + input.Id + "\"";
            }
            var name = input.GetAttribute("name");
            return !string.IsNullOrEmpty(name) ? "name=\"" + name + "\"" : "type=\"" + input.GetAttribute("type") + "\"";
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
