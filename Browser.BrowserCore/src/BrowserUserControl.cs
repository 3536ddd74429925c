using Browser.BrowserCore.AllEventArgs;
using Browser.BrowserCore.Models;
using Browser.Utils.Business;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Browser.BrowserCore
{
    /// <summary>
    /// 承载浏览器内核的控件。内核的事件在 InitBrowserEvents 中挂接，转为下列与内核无关的事件。
    /// </summary>
    public abstract class BrowserUserControl : UserControl
    {
        /// <summary>
        /// 基础浏览器
        /// </summary>
        public FBaseBrowser BaseBrowser { get; protected set; }

        /// <summary>
        /// 请求关闭当前页签，参数为 true 时只关闭已终止的页面
        /// </summary>
        public event Action<object, bool> CloseCurrentTab;

        /// <summary>
        /// 脚本执行前（拦截的弹窗地址）
        /// </summary>
        public event EventHandler<StringEventArgs> BeforeScriptExecute;

        public event EventHandler<StringEventArgs> AddressChange;
        public event EventHandler<TitleChange_EventArgs> TitleChange;
        public event EventHandler<IconChange_EventArgs> IconChange;
        public event EventHandler<StatusChanged_EventArgs> StatusChanged;
        public event EventHandler<DocumentComplete_EventArgs> DocumentComplete;

        /// <summary>
        /// 导航之前，返回 true 取消导航
        /// </summary>
        public event Func<object, BeforeNavigate_EventArgs, bool> BeforeNavigate;

        public event Func<object, NewWindow_EventArgs, NewWindowResult> NewWindow;
        public event Func<object, Download_EventArgs, DownloadResult> BeforeDownload;
        public event Func<object, Download_EventArgs, DownloadResult> Downloading;
        public event Func<object, PageZoomLevel_EventArgs, bool> PageZoomLevelHandler;
        public event Action<object, bool> CtrlKeyChanged;
        public event Func<BrowserUserControl, StringEventArgs, bool> RequestBringFlag;
        public event Action<BrowserUserControl, StringEventArgs> PreRememberAccount;
        public event Action<BrowserUserControl, RememberAccount_EventArgs> RememberAccount;
        public event Action<BrowserUserControl, AutoFillAccount_EventArgs> AutoFillAccount;
        public event Func<BrowserUserControl, List<BeforeContextMenuResult>> BeforeContextMenu;
        public event Action<BrowserUserControl, ContextMenuCommand_EventArgs> ContextMenuCommand;
        public event Action<BrowserUserControl, ImageSaveAs_EventArgs> ImageSaveAs;
        public event Func<BrowserUserControl, BrowserKeyEvent_EventArgs, bool> BrowserKeyEvent;
        public event Action<BrowserUserControl, MessagePopup_EventArgs> AfterMessagePopup;
        public event Func<BrowserUserControl, MessagePopup_EventArgs, bool> BeforeMessagePopup;

        /// <summary>
        /// 挂接内核事件
        /// </summary>
        public abstract void InitBrowserEvents();

        /// <summary>
        /// 下载被用户取消
        /// </summary>
        public virtual void OnCanceledDownload(DownloadModel model)
        {
        }

        /// <summary>
        /// 下载被用户暂停
        /// </summary>
        public virtual void OnPausedDownload(DownloadModel model)
        {
        }

        /// <summary>
        /// 下载被用户继续
        /// </summary>
        public virtual void OnResumeDownload(DownloadModel model)
        {
        }

        protected bool OnBeforeNavigate(string url)
        {
            return BeforeNavigate?.Invoke(this, new BeforeNavigate_EventArgs(url)) ?? false;
        }

        /// <summary>
        /// 请求是否带上浏览器自己的标记（UserAgent 中的 KG/1.0）
        /// </summary>
        protected bool OnRequestBringFlag(string url)
        {
            return RequestBringFlag?.Invoke(this, new StringEventArgs(url)) ?? false;
        }

        /// <summary>
        /// 请求的 UserAgent：设置的或内核默认的 userAgent，需要时带上浏览器自己的标记；都不需要时为 null
        /// </summary>
        protected internal string RequestUserAgent(string url, string userAgent)
        {
            userAgent = StringEx.IsEmpty(BaseBrowser.UserAgent) ? userAgent : BaseBrowser.UserAgent;
            if (OnRequestBringFlag(url))
            {
                return (userAgent + " " + CyroriaApiEnvironment.SELF_USER_AGENT).Trim();
            }
            return StringEx.IsEmpty(BaseBrowser.UserAgent) ? null : userAgent;
        }

        protected void OnCtrlKeyChanged(bool isKeyDown)
        {
            CtrlKeyChanged?.Invoke(this, isKeyDown);
        }

        /// <summary>
        /// Ctrl+滚轮：返回 true 时缩放已处理
        /// </summary>
        protected bool OnPageZoomLevel(int direction)
        {
            return PageZoomLevelHandler?.Invoke(this, new PageZoomLevel_EventArgs(direction)) ?? false;
        }

        protected void OnAddressChange(string url)
        {
            BaseBrowser.LocationURL = url;
            AddressChange?.Invoke(this, new StringEventArgs(url));
        }

        protected void OnTitleChange(string title)
        {
            BaseBrowser.Title = title;
            TitleChange?.Invoke(this, new TitleChange_EventArgs(title, BaseBrowser.LocationURL));
        }

        protected void OnIconChange(string icoUrl, bool isLoading)
        {
            IconChange?.Invoke(this, new IconChange_EventArgs(icoUrl, isLoading));
        }

        protected void OnStatusChanged(bool? canForward, bool? canBack, string statusMsg)
        {
            StatusChanged?.Invoke(this, new StatusChanged_EventArgs(canForward, canBack, statusMsg));
        }

        protected void OnDocumentComplete(string url)
        {
            DocumentComplete?.Invoke(this, new DocumentComplete_EventArgs(url));
            BaseBrowser.DocumentCompleted();
        }

        /// <summary>
        /// 页面请求打开新窗口：订阅者给出新页签时在其中打开 url，返回是否已打开
        /// </summary>
        protected bool OnNewWindow(string url)
        {
            var result = NewWindow?.Invoke(this, new NewWindow_EventArgs(url));
            if (result == null || result.OnlyRequest)
            {
                BeforeScriptExecute?.Invoke(this, new StringEventArgs(url));
                return false;
            }
            var newBrowser = result.NewBrowser as FBaseBrowser ?? (result.NewBrowser as BrowserUserControl)?.BaseBrowser;
            if (newBrowser == null)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "新窗口未创建：" + url);
                return false;
            }
            newBrowser.NavigateNoWait(url);
            return true;
        }

        /// <summary>
        /// 站点图标：站点根目录下的 favicon.ico；不是 http(s) 页面时为 null
        /// </summary>
        protected static string SiteIconUrl(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            {
                return null;
            }
            return uri.GetLeftPart(UriPartial.Authority) + "/favicon.ico";
        }

        /// <summary>
        /// 登录框的输入框获得焦点（args 为 null：页面没有登录框）
        /// </summary>
        protected void OnAutoFillAccount(AutoFillAccount_EventArgs e)
        {
            AutoFillAccount?.Invoke(this, e);
        }

        /// <summary>
        /// 离开有登录框的页面之前（url 为要去的地址），供读取填写的账号
        /// </summary>
        protected void OnPreRememberAccount(string url)
        {
            PreRememberAccount?.Invoke(this, new StringEventArgs(url));
        }

        /// <summary>
        /// 从有登录框的页面来到的新页面加载完成，供提示保存账号
        /// </summary>
        protected void OnRememberAccount()
        {
            RememberAccount?.Invoke(this, new RememberAccount_EventArgs());
        }

        protected DownloadResult OnBeforeDownload(DownloadModel model)
        {
            return BeforeDownload?.Invoke(this, new Download_EventArgs(model));
        }

        protected DownloadResult OnDownloading(DownloadModel model)
        {
            return Downloading?.Invoke(this, new Download_EventArgs(model));
        }
    }
}
