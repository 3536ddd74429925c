/*
 * Hosts one IE or Chrome browser control inside a WPF user control and re-raises the control's
 * events as the container's own events, with the container passed as the first argument.
 * InitWebBrowser builds the control through BuildSingleBrowser and wires each control event to a
 * private handler. It then swaps the control into WebViewContainer and navigates when the start
 * text looks like an address or a path. Handlers that update title, address, icon or status are
 * queued to the dispatcher, while most others call straight through and return the subscriber's
 * answer or a fixed default. The shared DownloadTool instance passes cancel, pause and resume
 * notices to whichever control is current, until Dispose detaches them.
 */
using Browser.BrowserCore;
using Browser.BrowserCore.AllEventArgs;
using Browser.BrowserCore.Chrome;
using Browser.BrowserCore.IE;
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Downloads;
using Browser.BrowserUI.Models;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI
{
    /// <summary>
    /// 浏览器容器
    /// </summary>
    public partial class BrowserContainer : UserControl, IDisposable
    {
        /// <summary>
        /// 浏览器对象
        /// </summary>
        public BrowserUserControl BrowserControl { get; protected set; }

        /// <summary>
        /// 基础浏览器
        /// </summary>
        public FBaseBrowser BaseBrowser
        {
            get
            {
                // Reads through the current BrowserControl, so after InitWebBrowser switches
                // kernels this returns the new control's browser object.
                return BrowserControl.BaseBrowser;
            }
        }

        /// <summary>
        /// 浏览器内核
        /// </summary>
        public CysaliaBrowserType BrowserType { get; private set; }

        /// <summary>
        /// 页面加载完成
        /// </summary>
        public event Action<BrowserContainer, string> DocumentComplete;

        /// <summary>
        /// 显示地址栏
        /// </summary>
        public event Action<BrowserContainer, string> SetAddress;

        /// <summary>
        /// 显示页签Ico
        /// </summary>
        public event Action<BrowserContainer, string, bool> SetTabIcon;

        /// <summary>
        /// 显示前进按钮
        /// </summary>
        public event Action<BrowserContainer, bool> SetForwardBtn;

        /// <summary>
        /// 显示后退按钮
        /// </summary>
        public event Action<BrowserContainer, bool> SetBackBtn;

        /// <summary>
        /// 显示状态栏
        /// </summary>
        public event Action<BrowserContainer, string> SetStatusMsg;

        /// <summary>
        /// 设置标题
        /// </summary>
        public event Action<BrowserContainer, string, string> SetTitle;

        /// <summary>
        /// 禁止弹出新窗口
        /// </summary>
        public event Action<BrowserContainer, string> ForbidWindowOpen;

        /// <summary>
        /// 弹出新窗口
        /// </summary>
        public event Action<BrowserContainer, BrowserContainer, string> NewWindow;

        /// <summary>
        /// 新窗口创建前第一步，Return True 则只请求不跳转
        /// </summary>
        public event Func<BrowserContainer, string, bool> NewWindowStart;

        /// <summary>
        /// 浏览器缩放事件
        /// </summary>
        public event Func<BrowserContainer, int, bool> PageZoomLevelHandler;

        /// <summary>
        /// ctrl按键控制
        /// </summary>
        public event Action<BrowserContainer, bool> CtrlKeyChanged;

        /// <summary>
        /// 下载前事件
        /// </summary>
        public event Func<BrowserContainer, Download_EventArgs, DownloadResult> BeforeDownload;

        /// <summary>
        /// 下载进行中,方法应该在下载完成时返回true
        /// </summary>
        public event Func<BrowserContainer, Download_EventArgs, DownloadResult> Downloading;

        /// <summary>
        /// 导航之前事件，用于打补丁等
        /// </summary>
        public event Func<BrowserContainer, string, bool> BeforeNavigate;

        /// <summary>
        /// 请求提取标记
        /// </summary>
        public event Func<BrowserContainer, StringEventArgs, bool> RequestBringFlag;

        /// <summary>
        /// 触发记住账号
        /// </summary>
        public event Action<BrowserContainer> PreRememberAccount;

        /// <summary>
        /// 初始化自动填充账户事件（在记住账户事件之前触发）
        /// </summary>
        public event Action<BrowserContainer, AutoFillAccount_EventArgs> AutoFillAccount;

        /// <summary>
        /// 记住账户事件
        /// </summary>
        public event Action<BrowserContainer, RememberAccount_EventArgs> RememberAccount;

        /// <summary>
        /// 在右键菜单弹出前事件
        /// </summary>
        public event Func<BrowserContainer, List<BeforeContextMenuResult>> BeforeContextMenu;

        /// <summary>
        /// 右键菜单执行事件
        /// </summary>
        public event Action<BrowserContainer, ContextMenuCommand_EventArgs> ContextMenuCommand;

        /// <summary>
        /// 图片另存为
        /// </summary>
        public event Action<BrowserContainer, ImageSaveAs_EventArgs> ImageSaveAs;

        /// <summary>
        /// 浏览器按键事件
        /// </summary>
        public event Func<BrowserContainer, BrowserKeyEvent_EventArgs, bool> BrowserKeyEvent;

        /// <summary>
        /// 网页弹窗成功后事件
        /// </summary>
        public event Action<BrowserContainer, MessagePopup_EventArgs> AfterMessagePopup;

        /// <summary>
        /// 网页弹窗之前事件
        /// </summary>
        public event Func<BrowserContainer, MessagePopup_EventArgs, bool> BeforeMessagePopup;

        /// <summary>
        /// 创建浏览器容器
        /// </summary>
        public BrowserContainer(CysaliaBrowserType browserType, string newUrl = null)
        {
            // The constructor always passes isHidden true, so a new container stays hidden until
            // WebViewContainer raises Loaded.
            InitializeComponent();
            InitWebBrowser(browserType, newUrl, true);
        }

        /// <summary>
        /// 切换浏览器
        /// </summary>
        /// <param name="browserType"></param>
        /// <param name="newUrl"></param>
        public void InitWebBrowser(CysaliaBrowserType browserType, string newUrl = null, bool isHidden = false)
        {
            // Set before the control is built because BrowserControl_NewWindow reads it to choose
            // the kernel of child windows and what to hand back.
            BrowserType = browserType;

            // The control gets the caller's URL as given, possibly null, before any URL is taken
            // over from a previously hosted control further down.
            BrowserControl = BuildSingleBrowser(browserType, newUrl);

            BrowserControl.CloseCurrentTab += (s, checkBrowser) =>
            {
                // The close is queued rather than run inline, and any exception is logged, so a
                // failure here never reaches the control that raised the event.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Acts on whichever tab is selected in the active main window, which is
                        // not looked up from this container.
                        var tabItem = BrowserData.ActiveMainWindow.GetSelectedTabView();

                        // With checkBrowser true, the tab is closed only if its browser reports
                        // IsClosedBrowser, and a null selection means nothing is closed; with
                        // false the selected tab is closed without that check.
                        if (checkBrowser)
                        {
                            //非终止页面不关闭
                            if (tabItem == null || !tabItem.BaseBrowser.IsClosedBrowser)
                                return;
                        }

                        BrowserData.ActiveMainWindow.CloseTabsByTabContent(Models.CloseTabType.CloseCurrentTab, tabItem);
                    }
                    catch (Exception ex)
                    {
                        LogManager.WriteException(LOGLEVEL.ERROR, "浏览器控件关闭当前页签时异常：", ex);
                    }
                }));
            };
            // Each event of the new control is routed to a handler below; when the kernel is
            // switched, the previous control is disposed further down instead of being
            // unsubscribed.
            BrowserControl.BeforeScriptExecute += BrowserControl_BeforeScriptExecute;
            BrowserControl.NewWindow += BrowserControl_NewWindow;
            BrowserControl.TitleChange += BrowserControl_TitleChange;
            BrowserControl.AddressChange += BrowserControl_AddressChange;
            BrowserControl.IconChange += BrowserControl_IconChange;
            BrowserControl.BeforeNavigate += BrowserControl_BeforeNavigate;
            BrowserControl.RequestBringFlag += BrowserControl_RequestBringFlag;

            BrowserControl.StatusChanged += BrowserControl_StatusChanged;
            BrowserControl.DocumentComplete += BrowserControl_DocumentComplete;
            BrowserControl.BeforeDownload += BrowserControl_BeforeDownload;
            BrowserControl.Downloading += BrowserControl_Downloading;
            BrowserControl.RememberAccount += BrowserControl_RememberAccount;
            BrowserControl.AutoFillAccount += BrowserControl_AutoFillAccount;
            BrowserControl.PreRememberAccount += BrowserControl_PreRememberAccount;
            BrowserControl.PageZoomLevelHandler += BrowserControl_PageZoomLevelHandler;
            BrowserControl.CtrlKeyChanged += BrowserControl_CtrlKeyChanged;
            BrowserControl.BeforeContextMenu += BrowserControl_BeforeContextMenu;
            BrowserControl.ContextMenuCommand += BrowserControl_ContextMenuCommand;
            BrowserControl.ImageSaveAs += BrowserControl_ImageSaveAs;
            BrowserControl.BrowserKeyEvent += BrowserControl_BrowserKeyEvent;
            BrowserControl.AfterMessagePopup += BrowserControl_AfterMessagePopup;
            BrowserControl.BeforeMessagePopup += BrowserControl_BeforeMessagePopup;

            if (isHidden)
            {
                //Chrome存在隐藏时，初始化容器出现错误的问题
                WebViewContainer.Visibility = Visibility.Hidden;
            }

            // This branch only runs when a control is already hosted, that is, when this method is
            // called again to switch kernels.
            if (WebViewContainer.Child != null)
            {
                var oldBrowser = (WebViewContainer.Child as BrowserUserControl);
                // The old page address is carried over only when the caller supplied no URL and
                // the old browser has a non-empty location.
                if (!StringEx.IsEmpty(oldBrowser.BaseBrowser.LocationURL))
                    newUrl = newUrl ?? oldBrowser.BaseBrowser.LocationURL;

                // The old child is captured in a local so the deferred Dispose hits the old
                // control even though the field and container now hold the new one; deferring it
                // lets the swap finish first.
                var oldChild = WebViewContainer.Child;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    oldChild.Dispose();
                }));

                WebViewContainer.Child = null;
            }

            // Fill docking sizes the WinForms control to the whole host area.
            BrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            WebViewContainer.Child = BrowserControl;

            if (isHidden)
            {
                // The handler stays attached, so every later Loaded also sets the container back
                // to Visible.
                WebViewContainer.Loaded += (s, e) =>
                {
                    WebViewContainer.Visibility = Visibility.Visible;
                };
            }


            // Split with no arguments breaks on whitespace, so newUrlSA[0] is the first word; an
            // empty string gives one empty word and no navigation.
            newUrl = newUrl ?? "";
            var newUrlSA = newUrl.Split();

            if ((newUrl.Contains(".") && !newUrl.Contains(" ") && !newUrl.Contains(" .") && !newUrl.Contains(". ")) ||
                (newUrlSA[0].Contains(":/") || newUrlSA[0].Contains(":\\")))
            {
                BrowserControl.BaseBrowser.NavigateNoWait(newUrl);
            }

            // A process-wide flag in BrowserData, set after every call, not just the first.
            BrowserData.BrowserInited = true;

            // These subscribe to the shared download tool on every call; any earlier set is removed
            // first so only one set stays attached.
            DownloadTool.GetInstance().DownloadCancelledHandler -= BrowserControl_DownloadCancelledHandler;
            DownloadTool.GetInstance().DownloadPausedHandler -= BrowserControl_DownloadPausedHandler;
            DownloadTool.GetInstance().DownloadResumedHandler -= BrowserControl_DownloadResumedHandler;
            DownloadTool.GetInstance().DownloadCancelledHandler += BrowserControl_DownloadCancelledHandler;
            DownloadTool.GetInstance().DownloadPausedHandler += BrowserControl_DownloadPausedHandler;
            DownloadTool.GetInstance().DownloadResumedHandler += BrowserControl_DownloadResumedHandler;
        }

        private bool BrowserControl_RequestBringFlag(BrowserUserControl arg1, StringEventArgs arg2)
        {
            // With no subscriber the answer is false.
            return RequestBringFlag?.Invoke(this, arg2) ?? false;
        }

        /// <summary>
        /// Reads the BrowserControl field at call time, so after a kernel switch download notices
        /// reach the new control. Each live container subscribes its own handlers, so each one
        /// receives every notice.
        /// </summary>
        private void BrowserControl_DownloadCancelledHandler(Browser.BrowserCore.Models.DownloadModel model)
        {
            BrowserControl.OnCanceledDownload(model);

        }

        private void BrowserControl_DownloadPausedHandler(Browser.BrowserCore.Models.DownloadModel model)
        {
            BrowserControl.OnPausedDownload(model);
        }

        private void BrowserControl_DownloadResumedHandler(Browser.BrowserCore.Models.DownloadModel model)
        {
            BrowserControl.OnResumeDownload(model);
        }


        private bool BrowserControl_BeforeMessagePopup(BrowserUserControl arg1, MessagePopup_EventArgs e)
        {
            // Unlike the other bool relays, this one defaults to true when nobody subscribes.
            return this.BeforeMessagePopup?.Invoke(this, e) ?? true;
        }

        private void BrowserControl_AfterMessagePopup(BrowserUserControl arg1, MessagePopup_EventArgs e)
        {
            this.AfterMessagePopup?.Invoke(this, e);
        }

        private bool BrowserControl_BrowserKeyEvent(BrowserUserControl arg1, BrowserKeyEvent_EventArgs e)
        {
            return this.BrowserKeyEvent?.Invoke(this, e) ?? false;
        }

        private void BrowserControl_ContextMenuCommand(BrowserUserControl arg, ContextMenuCommand_EventArgs e)
        {
            this.ContextMenuCommand?.Invoke(this, e);
        }

        private void BrowserControl_ImageSaveAs(BrowserUserControl arg1, ImageSaveAs_EventArgs e)
        {
            this.ImageSaveAs?.Invoke(this, e);
        }

        private List<BeforeContextMenuResult> BrowserControl_BeforeContextMenu(BrowserUserControl arg)
        {
            // Returns null when no subscriber is attached.
            return this.BeforeContextMenu?.Invoke(this);
        }

        private void BrowserControl_IconChange(object sender, IconChange_EventArgs e)
        {
            // BeginInvoke queues the call on the container's UI thread and returns at once, so the
            // control is never held up by the UI update.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetTabIcon?.Invoke(this, e.icoUrl, e.isLoading);
            }));
        }

        private void BrowserControl_AddressChange(object sender, StringEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetAddress?.Invoke(this, e.arg);
            }));
        }

        private void BrowserControl_DocumentComplete(object sender, DocumentComplete_EventArgs e)
        {

            // Raised directly on the thread that raised the control's event, without the
            // dispatcher.
            DocumentComplete?.Invoke(this, e.newUrl);

        }

        private void BrowserControl_StatusChanged(object sender, StatusChanged_EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each status field is nullable and only the ones set are forwarded, so one event
                // can update just the status text, or only the back button, and so on.
                if (e.canForward != null)
                {
                    SetForwardBtn?.Invoke(this, e.canForward.Value);
                }

                if (e.canBack != null)
                {
                    SetBackBtn?.Invoke(this, e.canBack.Value);
                }

                if (e.statusMsg != null)
                {
                    SetStatusMsg?.Invoke(this, e.statusMsg);
                }
            }));
        }

        private bool BrowserControl_BeforeNavigate(object sender, BeforeNavigate_EventArgs e)
        {
            // No subscriber gives false.
            return this.BeforeNavigate?.Invoke(this, e.newUrl)??false;
        }

        private void BrowserControl_TitleChange(object sender, TitleChange_EventArgs e)
        {
            // Empty titles are dropped before anything is queued, so a tab keeps its last
            // non-empty title.
            if (StringEx.IsEmpty(e.title))
                return;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetTitle?.Invoke(this, e.title, e.curUrl);
            }));
        }

        private NewWindowResult BrowserControl_NewWindow(object sender, NewWindow_EventArgs e)
        {
            // A true answer, or no subscriber at all, lets the window open here. A false answer
            // returns NewWindowResult(true) with no browser object.
            if (NewWindowStart?.Invoke(this, e.newUrl) ?? true)
            {
                object resultNewBrowser = null;
                // A child container is built only when someone listens for NewWindow. Otherwise
                // the result carries a null browser object.
                if (NewWindow != null)
                {
                    // Built without a URL, so the new container does not navigate by itself; it
                    // uses the same kernel as this one.
                    var newB = new BrowserContainer(BrowserType);
                    NewWindow(this, newB, e.newUrl);
                    // Chrome expects the whole user control back, while IE expects its BaseBrowser
                    // object.
                    if (BrowserType == CysaliaBrowserType.Chrome)
                    {
                        resultNewBrowser = newB.BrowserControl;
                    }
                    else
                    {
                        resultNewBrowser = newB.BaseBrowser;
                    }
                }

                return new NewWindowResult(false, resultNewBrowser);
            }
            else
            {
                return new NewWindowResult(true);
            }
        }

        private void BrowserControl_BeforeScriptExecute(object sender, StringEventArgs e)
        {
            ForbidWindowOpen?.Invoke(this, e.arg);

        }

        private DownloadResult BrowserControl_BeforeDownload(object sender, Download_EventArgs e)
        {
            // Returns null when nobody subscribes; the same holds for Downloading below.
            return BeforeDownload?.Invoke(this, e);
        }

        private DownloadResult BrowserControl_Downloading(object sender, Download_EventArgs e)
        {
            return Downloading?.Invoke(this, e);
        }

        private bool BrowserControl_PageZoomLevelHandler(object sender, PageZoomLevel_EventArgs e)
        {
            // With no subscriber the zoom request is answered with true without touching the
            // dispatcher.
            if (PageZoomLevelHandler == null)
                return true;

            // Invoke, unlike the BeginInvoke calls elsewhere, blocks the calling thread until the
            // UI thread has run the handler, because its bool result must be returned.
            return this.Dispatcher.Invoke(new Func<bool>(() =>
            {

                return PageZoomLevelHandler(this, e.direction);
            }));
        }

        private void BrowserControl_CtrlKeyChanged(object sender, bool isKeyDown)
        {
            // Raised on the caller's thread, with no dispatcher marshaling.
            this.CtrlKeyChanged?.Invoke(this, isKeyDown);
        }

        private void BrowserControl_PreRememberAccount(BrowserUserControl arg1, StringEventArgs e)
        {
            PreRememberAccount?.Invoke(this);
        }

        private void BrowserControl_AutoFillAccount(BrowserUserControl arg1, AutoFillAccount_EventArgs e)
        {
            this.AutoFillAccount?.Invoke(this, e);
        }

        private void BrowserControl_RememberAccount(BrowserUserControl arg1, RememberAccount_EventArgs e)
        {
            RememberAccount?.Invoke(this, e);
        }

        /// <summary>
        /// 单个浏览器控件的初始化
        /// </summary>
        /// <returns></returns>
        public static BrowserUserControl BuildSingleBrowser(CysaliaBrowserType browserType,
            string newUrl = "", bool canF5 = true, bool clearRightKey = false)
        {
            BrowserUserControl result;

            switch (browserType)
            {
                case CysaliaBrowserType.IE:
                    result = new IEBrowserUserControl();
                    break;
                case CysaliaBrowserType.Chrome:
                    result = new ChromeBrowserUserControl(newUrl, canF5, clearRightKey);
                    break;
                default:
                    result = new IEBrowserUserControl();
                    break;
            }

            result.InitBrowserEvents();

            return result;
        }

        /// <summary>
        /// Detaches from the shared DownloadTool first so the singleton stops calling into this
        /// container. It then disposes the control only if it is not already disposed, and ignores
        /// every exception on the way.
        /// </summary>
        public void Dispose()
        {
            try
            {
                DownloadTool.GetInstance().DownloadCancelledHandler -= BrowserControl_DownloadCancelledHandler;
                DownloadTool.GetInstance().DownloadPausedHandler -= BrowserControl_DownloadPausedHandler;
                DownloadTool.GetInstance().DownloadResumedHandler -= BrowserControl_DownloadResumedHandler;
                if (BrowserControl != null)
                {
                    if (!BrowserControl.IsDisposed)
                    {
                        try
                        {
                            BrowserControl.Dispose();
                        }
                        catch { }
                    }
                }
            }
            catch
            {
            }
        }

    }
}
