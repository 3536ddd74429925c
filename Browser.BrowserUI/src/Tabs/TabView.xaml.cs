/*
 * Hosts one browser engine inside a WPF tab, together with its navigation bar, status bar, zoom
 * popup and mode label. The two public constructors that take an engine type or a ready container
 * first run the url-only constructor, which wires the navigation bar and shows the address. They
 * then build or adopt the BrowserContainer, and InitBrowserContainer forwards nearly every
 * container event outward as a TabView-typed event. Text typed into the address bar becomes either
 * a direct navigation or a search. Address, title and icon updates pass through optional veto
 * hooks before reaching the UI, and icons are cached on disk under the user data folder.
 * ChangeBrowser swaps the hosted engine between the two types, and Dispose releases the container,
 * after which members that reach BaseBrowser can no longer be used.
 */
using Dragablz;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Browser.BrowserCore;
using System.Data;
using System.Text;
using System.Web;
using System.Windows.Interop;
using Browser.Utils.SysCommon;
using Browser.Utils.Extensions;
using System.Text.RegularExpressions;
using Browser.Utils;
using System.Windows.Media.Imaging;
using Browser.CoreModels;
using Browser.BrowserUI.Models.SettingsUI;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.AllExtensions;
using Browser.BrowserCore.Models;
using Browser.BrowserCore.AllEventArgs;
using System.Windows.Threading;


namespace Browser.BrowserUI.Tabs
{
    /// <summary>
    /// TabView.xaml 的交互逻辑 
    /// </summary>
    public partial class TabView : ExtensibleUserControl, IDisposable
    {
        // 待加载的Url
        public String urlToLoad;
        // 当前窗体标题
        public String Title;
        
        /// <summary>
        /// Raw bytes of the most recent icon, read from the disk cache or downloaded by SetTabIcon;
        /// cleared by Dispose.
        /// </summary>
        private byte[] IconBuffer;

        // ICO图片Url地址
        public String FavIconUrl;

        /// <summary>
        /// Decoded first frame of IconBuffer, handed back again when SetTabIcon is called with the
        /// same icon URL as FavIconUrl.
        /// </summary>
        private ImageSource icon;

        //***** 用户输入链接时间处理
        public bool IsUserNav = false;
        /// <summary>
        /// Set together with IsUserNav whenever TabNav_NavigateHandler navigates to typed text that
        /// it accepts as an address; unlike IsUserNav, SetTitle does not reset it.
        /// </summary>
        public bool IsUserNavBrowsed = false;
        /// <summary>
        /// 出现新窗口时.不能再进行选中标签操作
        /// </summary>
        public bool IsOpenNew { get; set; } = true;
        /// <summary>
        /// 浏览器容器
        /// </summary>
        public BrowserContainer WebViewContainer;
        /// <summary>
        /// 标签Id
        /// </summary>
        public int TabId { get; private set; }

        /// <summary>
        /// Reads through WebViewContainer, so it throws once Dispose has set the container to null.
        /// </summary>
        public bool IsClosedBrowser { get { return WebViewContainer.BaseBrowser.IsClosedBrowser; } }

        /// <summary>
        /// Shortcut to the engine inside the container; like every member that goes through
        /// WebViewContainer, it needs a container-taking constructor and fails after Dispose.
        /// </summary>
        public FBaseBrowser BaseBrowser
        {
            get
            {
                return WebViewContainer.BaseBrowser;
            }
        }
        //获取浏览器类型
        public CysaliaBrowserType BrowserType
        {
            get
            {
                return BaseBrowser.BrowserType;
            }
        }
        /// <summary>
        /// Receives the title already cut by StringEx.CutString to 20, not the full title kept in
        /// Title.
        /// </summary>
        public event Action<TabView, String> SetTitleHandler;

        public event Action<TabView, ImageSource, String> SetIconHandler;

        public event Action<TabView, bool> SetLoadingHandler;

        /// <summary>
        /// Raised with the current engine type before the Chrome availability check, so it fires
        /// even when the switch is then abandoned.
        /// </summary>
        public event Action<TabView, CysaliaBrowserType> BeforeChangeBrowserTabHandler;

        public event Action<TabView, CysaliaBrowserType> ChangeBrowserTabHandler;

        /// <summary>
        /// 
        ///url:对应添加地址列表。
        /// </summary>
        public event Action<TabView, string> NavigateUrlCheck;

        /// <summary>
        /// Veto hook for SetAddress: when the delegate returns false the address bar is left
        /// unchanged. A multicast Func yields only the last subscriber's return value.
        /// </summary>
        public event Func<TabView, string, bool> SetAddressBegin;

        public event Action<TabView, string> SetAddressEnd;

        /// <summary>
        /// 显示标题调用
        /// </summary>
        public event Func<TabView, string, string, bool> SetTitleBegin;

        public event Action<TabView, string> DocumentCompleteHandler;

        public event Action<TabView, string> ForbidWindowOpenHandler;
        /// <summary>
        /// 判断是否可以转换浏览器内核
        /// </summary>
        public event Func<TabView, int> CheckChangeBrowser;

        /// <summary>
        /// When subscribed it fully replaces the built-in zoom step in
        /// WebViewContainer_PageZoomLevelHandler.
        /// </summary>
        public event Func<TabView, int, bool> PageZoomLevelHandler;

        public event Func<TabView, Download_EventArgs,Browser.BrowserCore.Models.DownloadResult> BeforeDownload;

        public event Func<TabView, Download_EventArgs, Browser.BrowserCore.Models.DownloadResult> Downloading;

        public event Func<TabView, string,bool> BeforeNavigate;

        /// <summary>
        /// Its result goes back to the container, defaulting to false when nobody subscribes.
        /// </summary>
        public event Func<TabView, string, bool> RequestBringFlag;

        /// <summary>
        /// Its result goes back to the container; with no subscriber the new window is allowed
        /// (true).
        /// </summary>
        public event Func<TabView, string, bool> NewWindowStart;

        public event Action<TabView, string> NewWindowEnd;

        public event Action<TabView> PreRememberAccount;

        public event Action<TabView,AutoFillAccount_EventArgs> AutoFillAccount;

        public event Action<TabView, RememberAccount_EventArgs> RememberAccount;

        public event Func<TabView, List<BeforeContextMenuResult>> BeforeContextMenu;

        public event Action<TabView, ContextMenuCommand_EventArgs> ContextMenuCommand;
        /// <summary>
        /// 图片另存为事件
        /// </summary>
        public event Action<TabView, ImageSaveAs_EventArgs> ImageSaveAs;

        public event Func<TabView, BrowserKeyEvent_EventArgs,bool> BrowserKeyEvent;

        public event Action<TabView, MessagePopup_EventArgs> AfterMessagePopup;

        public event Func<TabView, MessagePopup_EventArgs,bool> BeforeMessagePopup;

        /// <summary>
        /// Wires only the navigation bar and shows the address, and leaves WebViewContainer null.
        /// The other two constructors chain here and then create the container; SetAddress here
        /// does not touch the container, so it can run before one exists.
        /// </summary>
        public TabView(string url)
        {
            InitializeComponent();

            // 初始化
            this.Loaded += TabView_Loaded;
            this.KeyUp += TabView_KeyUp;

            // 导航条事件监听
            tabNav.NavigateHandler += this.TabNav_NavigateHandler;
            tabNav.BackHandler += this.TabNav_BackHandler;
            tabNav.ForwardHandler += this.TabNav_ForwardHandler;
            tabNav.StopHandler += this.TabNav_StopHandler;
            tabNav.RefreshHandler += this.Refresh;          
            tabNav.BookmarkHandler += this.BookmarkHandler;
            tabNav.ChangeBrowserHandler += this.ChangeBrowser;
            tabNav.CheckCollectionHandler += this.tabNav_CheckCollectionHandler;

            // 初始化
            this.urlToLoad = url;
            // 指定页面加载地址
            this.SetAddress(url);
        }

        /// <summary>
        /// Sets the toolbar look for the chosen engine, creates a fresh container loading url, then
        /// hooks the container's events.
        /// </summary>
        public TabView(string url, CysaliaBrowserType browserType) : this(url)
        {
            SetUI(browserType);
            this.WebViewContainer = new BrowserContainer(browserType, url);

            InitBrowserContainer();
        }


        /// <summary>
        /// Adopts an existing container, for example one passed on by a new-window request, and
        /// takes the toolbar look from its engine type.
        /// </summary>
        public TabView(string url, BrowserContainer browser) : this(url)
        {
            SetUI(browser.BrowserType);
            this.WebViewContainer = browser;

            InitBrowserContainer();
        }        

        /// <summary>
        /// 用于窗口大小变化时候的地址栏宽度调整;
        /// </summary>
        /// <param name="rightWidth"></param>
        public void SetNavMargin(double rightWidth,double needSpace=36)
        {
            tabNav.SetNavMargin(rightWidth, needSpace);
        }

        /// <summary>
        /// 切换当前浏览器
        /// </summary>
        /// <returns></returns>
        public Tuple<CysaliaBrowserType,int> ChangeBrowser(bool isChangeChecked = false,string url=null)
        {
            // The two engines simply alternate. Cysalia goes to Chrome, and any other type goes
            // to Cysalia.
            CysaliaBrowserType browserType = this.WebViewContainer.BrowserType;            

            // The notice carries the engine being left, because browserType still holds the
            // current value here.
            if (BeforeChangeBrowserTabHandler != null)
                BeforeChangeBrowserTabHandler.Invoke(this, browserType);

            if (browserType == CysaliaBrowserType.Cysalia)
            {
                // Example: a Cysalia tab with BrowserData.CanUseChrome false logs an error and
                // returns (Cysalia, -1) with nothing changed.
                if(!BrowserData.CanUseChrome)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "Chrome依赖包未安装...");
                    return new Tuple<CysaliaBrowserType, int>(browserType, -1);
                }
                browserType= CysaliaBrowserType.Chrome;
            }
            else 
            {
                browserType = CysaliaBrowserType.Cysalia;
            }
            int cancelCount = 0;
            if (!isChangeChecked && CheckChangeBrowser != null)
            {
                cancelCount = CheckChangeBrowser.Invoke(this);
            }
            // On success the toolbar is updated first, then listeners learn the new type, and only
            // then is the engine rebuilt in place inside the same container with the optional url.
            if (cancelCount == 0)
            {
                //1、切换按钮状态
                SetUI(browserType);
                if (ChangeBrowserTabHandler != null)
                    ChangeBrowserTabHandler(this, browserType);
                WebViewContainer.InitWebBrowser(browserType,url,false);
            }
            return new Tuple<CysaliaBrowserType, int>(browserType,cancelCount);
        }

        /// <summary>
        /// Needs WebViewContainer to be set already. It places the container in the panel, takes
        /// TabId from the native handle of the hosted child control, and subscribes every container
        /// event it relays.
        /// </summary>
        private void InitBrowserContainer()
        {
            // 填充 Panel
            this.WebViewPanel.Child = this.WebViewContainer;
            // 设置TabId
            this.TabId = this.WebViewContainer.WebViewContainer.Child.Handle.ToInt32();

            this.WebViewContainer.BeforeNavigate += WebViewContainer_BeforeNavigate;
            this.WebViewContainer.RequestBringFlag += WebViewContainer_RequestBringFlag;
            this.WebViewContainer.DocumentComplete += WebViewContainer_DocumentComplete;
            this.WebViewContainer.SetAddress += WebViewContainer_SetAddress;
            this.WebViewContainer.SetTabIcon += WebViewContainer_SetTabIcon;
            this.WebViewContainer.SetForwardBtn += WebViewContainer_SetForwardBtn;
            this.WebViewContainer.SetBackBtn += WebViewContainer_SetBackBtn;
            this.WebViewContainer.SetStatusMsg += WebViewContainer_SetStatusMsg;
            this.WebViewContainer.SetTitle += WebViewContainer_SetTitle;
            this.WebViewContainer.ForbidWindowOpen += WebViewContainer_ForbidWindowOpen;
            this.WebViewContainer.NewWindowStart += WebViewContainer_NewWindowStart;
            this.WebViewContainer.NewWindow += WebViewContainer_NewWindow;
            this.WebViewContainer.PageZoomLevelHandler += WebViewContainer_PageZoomLevelHandler;
            this.WebViewContainer.CtrlKeyChanged += WebViewContainer_CtrlKeyChanged;
            this.WebViewContainer.BeforeDownload += WebViewContainer_BeforeDownload;
            this.WebViewContainer.Downloading += WebViewContainer_Downloading;
            this.WebViewContainer.PreRememberAccount += WebViewContainer_PreRememberAccount;
            this.WebViewContainer.AutoFillAccount += WebViewContainer_AutoFillAccount;
            this.WebViewContainer.RememberAccount += WebViewContainer_RememberAccount;
            this.WebViewContainer.BeforeContextMenu += WebViewContainer_BeforeContextMenu;
            //ContextMenuCommand
            this.WebViewContainer.ContextMenuCommand += WebViewContainer_ContextMenuCommand;
            this.WebViewContainer.ImageSaveAs += WebViewContainer_ImageSaveAs;
            this.WebViewContainer.BrowserKeyEvent += WebViewContainer_BrowserKeyEvent;
            this.WebViewContainer.AfterMessagePopup += WebViewContainer_AfterMessagePopup;
            this.WebViewContainer.BeforeMessagePopup += WebViewContainer_BeforeMessagePopup;
        }

        /// <summary>
        /// Each relay below replaces the container argument with this tab. Where a result is
        /// needed, the ?? gives the answer used when nobody subscribes.
        /// </summary>
        private bool WebViewContainer_RequestBringFlag(BrowserContainer arg1, StringEventArgs arg2)
        {
            return this.RequestBringFlag?.Invoke(this, arg2.arg)??false;
        }

        private bool WebViewContainer_BeforeMessagePopup(BrowserContainer arg1, MessagePopup_EventArgs e)
        {
            // With no subscriber the popup message is allowed to show (true).
            return this.BeforeMessagePopup?.Invoke(this, e)??true;
        }

        private void WebViewContainer_AfterMessagePopup(BrowserContainer arg1, MessagePopup_EventArgs e)
        {
            this.AfterMessagePopup?.Invoke(this, e);
        }

        private bool WebViewContainer_BrowserKeyEvent(BrowserContainer arg1, BrowserKeyEvent_EventArgs e)
        {
            // With no subscriber the key is reported as not handled (false).
            return this.BrowserKeyEvent?.Invoke(this, e)??false;
        }

        private void WebViewContainer_ContextMenuCommand(BrowserContainer arg, ContextMenuCommand_EventArgs e)
        {          
            this.ContextMenuCommand?.Invoke(this, e);
        }

        private void WebViewContainer_ImageSaveAs(BrowserContainer arg1,ImageSaveAs_EventArgs e)
        {
            this.ImageSaveAs?.Invoke(this,e);
        }

        private List<BeforeContextMenuResult> WebViewContainer_BeforeContextMenu(BrowserContainer arg)
        {
            // Returns null when nobody subscribes, and the container receives that null.
            return this.BeforeContextMenu?.Invoke(this);
        }

        private void WebViewContainer_RememberAccount(BrowserContainer obj, RememberAccount_EventArgs e)
        {
            this.RememberAccount?.Invoke(this,e);
        }

        private void WebViewContainer_AutoFillAccount(BrowserContainer obj, AutoFillAccount_EventArgs e)
        {
            this.AutoFillAccount?.Invoke(this,e);
        }

        private void WebViewContainer_PreRememberAccount(BrowserContainer obj)
        {
            this.PreRememberAccount?.Invoke(this);
        }

        private bool WebViewContainer_BeforeNavigate(BrowserContainer obj,string newUrl)
        {
            // With no subscriber navigation goes on the value false.
            return this.BeforeNavigate?.Invoke(this,newUrl)??false;
        }

        private Browser.BrowserCore.Models.DownloadResult WebViewContainer_BeforeDownload(BrowserContainer arg1, Download_EventArgs e)
        {
            // Returns null when nobody subscribes; the same holds for Downloading below.
            return this.BeforeDownload?.Invoke(this,e);
        }

        private Browser.BrowserCore.Models.DownloadResult WebViewContainer_Downloading(BrowserContainer arg1, Download_EventArgs e)
        {
            return this.Downloading?.Invoke(this,e);
        }

        /// <summary>
        /// 缩放处理事件
        /// </summary>
        /// <param name="container"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        private bool WebViewContainer_PageZoomLevelHandler(BrowserContainer container, int direction)
        {
            // With no zoom subscriber, the page is zoomed one step here and its percent shown.
            if (PageZoomLevelHandler == null)
            {
                SetCurPagePercent(WebViewContainer.BaseBrowser.Zoom(direction) + "%");
                return true;
            }
            else
            {
                return PageZoomLevelHandler.Invoke(this, direction);
            }
        }

        /// <summary>
        /// 出现新窗口前事件
        /// </summary>
        /// <param name="oldContainer"></param>
        /// <param name="newUrl"></param>
        /// <returns></returns>
        private bool WebViewContainer_NewWindowStart(BrowserContainer oldContainer, string newUrl)
        {
            // With no subscriber the new window is allowed.
            return NewWindowStart?.Invoke(this, newUrl) ?? true;
        }

        /// <summary>
        /// 新窗体被创建
        /// </summary>
        /// <param name="oldContainer"></param>
        /// <param name="newContainer"></param>
        /// <param name="newUrl"></param>
        private void WebViewContainer_NewWindow(BrowserContainer oldContainer, BrowserContainer newContainer, string newUrl)
        {
            // Closes the link-hover status popup so it does not stay over the old tab.
            StatusMsgBar.IsOpen = false;

            // Raised as a routed command from this control, so a command binding higher in the
            // tree opens the new container as a tab with a loading caption and the given header
            // colour. Only after that is NewWindowEnd raised.
            ApplicationCommands.New.Execute(new OpenTabCommandParameters(newContainer, "正在加载...", "#FFF9F9F9"), this);
            NewWindowEnd?.Invoke(this,newUrl);
        }

        private void WebViewContainer_ForbidWindowOpen(BrowserContainer container, string url)
        {
            if (ForbidWindowOpenHandler != null)
                ForbidWindowOpenHandler.Invoke(this, url);
        }

        private void WebViewContainer_SetTitle(BrowserContainer container, string title,string curUrl)
        {
            this.SetTitle(title, curUrl);
        }

        private void WebViewContainer_SetStatusMsg(BrowserContainer container, string msg)
        {
            // The status popup is open exactly when the message is non-empty.
            StatusMsg.Text = msg;
            if (StringEx.IsEmpty(msg))
            {
                StatusMsgBar.IsOpen = false;                
            }
            else
            {
                StatusMsgBar.IsOpen = true;
            }
        }

        private void WebViewContainer_SetBackBtn(BrowserContainer container, bool isEnabled)
        {
            tabNav.SetBackBtn(isEnabled);
        }

        private void WebViewContainer_SetForwardBtn(BrowserContainer container, bool isEnabled)
        {
            tabNav.SetForwardBtn(isEnabled);
        }

        private void WebViewContainer_SetTabIcon(BrowserContainer container, string icoUrl, bool isLoading)
        {
            this.SetTabIcon(icoUrl, isLoading);
        }

        private void WebViewContainer_SetAddress(BrowserContainer container, string addr)
        {
            this.SetAddress(addr);
        }

        private void WebViewContainer_DocumentComplete(BrowserContainer container, string newUrl)
        {
            if (DocumentCompleteHandler != null)
                DocumentCompleteHandler(this, newUrl);
        }

        private bool tabNav_CheckCollectionHandler(string url)
        {
            // Asks the active main window whether url is already collected, so
            // BrowserData.ActiveMainWindow must be set when the bookmark state is checked.
            return BrowserData.ActiveMainWindow.CheckCollection(url);
        }

        /// <summary>
        /// 检测是否为默认收藏夹
        /// </summary>
        /// <param name="baseurl"></param>
        /// <returns></returns>
        public bool CheckDefaultCollection(String baseurl)
        {
            try
            {
                if (BrowserData.ActiveMainWindow == null)
                {
                    return false;
                }
                WindowContent parent = BrowserData.ActiveMainWindow.Content as WindowContent;
                if (parent == null)
                {
                    return false;
                }
                if (parent.TabMenu == null)
                {
                    return false;
                }
                // host is taken once and matched with Contains, so a favourite for a.com also
                // matches sub.a.com.
                string host = new Uri(baseurl).Host;
               
                foreach (string link in parent.TabMenu.DefaultFavoriteLink.Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    string[] strs = link?.Split();
                    // A link is tried when it has a dot and no spaces, or when its first
                    // space-separated token holds ":/" or ":\\". new Uri then has to parse it, and
                    // a failure there ends the whole check as false.
                    if ((link != null && link.Contains(".") && !link.Contains(" ") && !link.Contains(" .") && !link.Contains(". ")) || (strs[0].Contains(":/") || strs[0].Contains(":\\")))
                    {
                        if (host.Contains(new Uri(link).Host))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public void BookmarkHandler() { }

        /// <summary>
        /// Fills the bookmark drop-down for the current page, or closes it and returns. The
        /// drop-down closes when the page's live location is empty, does not equal the address bar
        /// after UTF-8 decoding, or is a default favourite. Any exception just aborts without
        /// closing.
        /// </summary>
        public void BookmarkHandler(CustomDropDownControl dropDownControl)
        {
            try
            {
                //1、检查当前是否是最新的地址
                string url = (WebViewContainer.BaseBrowser.EavaJScript("GetAddress", @"function GetAddress(){return window.location.href;}")??"").ToString();
                if (string.IsNullOrWhiteSpace(url))
                {
                    dropDownControl.IsDropDownOpen = false;
                    return;
                }
                url = StringUtil.UrlDecode(url, Encoding.UTF8);
                // The check compares exact strings, so the address bar must hold the decoded form
                // of the live URL.
                if (url != tabNav.Address)
                {
                    dropDownControl.IsDropDownOpen = false;
                    return;
                }
                if (string.IsNullOrWhiteSpace(tabNav.Address))
                {
                    dropDownControl.IsDropDownOpen = false;
                    return;
                }

                // 2、检查是否默认收藏夹重复地址
                if (CheckDefaultCollection(tabNav.Address))
                {
                    dropDownControl.IsDropDownOpen = false;
                    return;
                }
                // 3、添加到收藏夹
                FavoritesModel model = BrowserDbBusiness.QueryFavoritesByAddress(tabNav.Address);
                // A Tag of "sc" on the bookmark button means the page is already shown as
                // collected; a null Tag throws and ends the method through the catch.
                bool isSelected = (tabNav.BookmarkButton.Tag.ToString() == "sc");
                // An empty address in the queried model is taken to mean no stored record. In that
                // case it is inserted as a top item (level 2, parent 0) with the tab title, the
                // icon from the selected tab model and the current time, and both favourites lists
                // are reloaded.
                if (string.IsNullOrWhiteSpace(model.address) && !isSelected)
                {
                    TabNavButtonsModel.ReFreshBookMark(true, tabNav.Address);
                    model.title = this.Title;
                    model.address = this.tabNav.Address;

                    var tabModel = TabNavButtonsModel.GetSelectedTabModel();
                    if (tabModel != null)
                    {
                        var tab = tabModel.Header as TabControl;
                        if (tab != null)
                        {
                            string Url = tab.CurrentFavIconUrl;
                            if (!String.IsNullOrWhiteSpace(Url))
                            {
                                model.imageUrl = TabNavButtonsModel.GetWebIcon(Url);
                            }
                        }
                    }
                    model.level = 2;
                    model.parentId = 0;
                    model.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    int id = BrowserDbBusiness.InsertRecordToFavoritesTable(model);
                    // The id returned by the insert is kept on the model so the CollectionControl
                    // below can edit or delete that record.
                    model.id = id;
                    CollectionControl.RefreshFavoritesRecord();
                    CollectedListSettingViewModel.Instance.LoadList();
                }
                CollectionControl collectionControl = new CollectionControl(model, isSelected);
                collectionControl.Style = collectionControl.TryFindResource("ShadowUserControlStyle") as Style;
                // When the panel closes, a Deleted state clears the bookmark mark for that
                // address. The drop-down is then closed, focus goes back to the navigation bar and
                // the panel is detached.
                collectionControl.CloseEvent += () =>
                {
                    if (collectionControl.State == CollecttionControlState.Deleted)
                    {
                        TabNavButtonsModel.ReFreshBookMark(false, model.address);
                    }
                    tabNav.CustomDropDownControl.IsDropDownOpen = false;
                    tabNav.Focus();
                    dropDownControl.Child = null;
                };
                dropDownControl.Child = collectionControl;
                
            }catch(Exception e)
            {
                return;
            }
        }

        /// <summary>
        /// Reloads by navigating again to the engine's current LocationURL, without waiting for the
        /// load.
        /// </summary>
        public void Refresh()
        {
            this.WebViewContainer.BaseBrowser.NavigateNoWait(this.WebViewContainer.BaseBrowser.LocationURL);
        }

        private void TabNav_StopHandler() { this.WebViewContainer.BaseBrowser.StopLoad(); }

        private void TabNav_ForwardHandler() { this.WebViewContainer.BaseBrowser.Forward(); }

        private void TabNav_BackHandler() { this.WebViewContainer.BaseBrowser.Back(); }

        private void TabNav_NavigateHandler(String searchWord)
        {
            // Moves focus to a button first, so the address box loses keyboard focus before
            // navigating.
            tabNav.focusBtn.Focus();
            string searchWords = searchWord;

            // 关键代码
            if (searchWord.StartsWith("data:image/") && searchWord.Contains("base64,"))
            {
                Navigate(searchWord, null, null);
                return;
            }

            var rg = new Regex("(.*)://");
            var mt = rg.Match(searchWord.ToLower());
            if (mt.Success)
            {
                string kind = mt.Groups[1].Value;

                if (searchWord.StartsWith(kind))
                {
                    if (NavigateUrlCheck != null)
                    {
                        NavigateUrlCheck(this, searchWords);
                    }
                    this.Navigate(searchWord, null, null);
                    // Both flags mark a typed navigation, so the next SetTitle that receives a URL
                    // records it in the history.
                    IsUserNav = true;
                    IsUserNavBrowsed = true;
                    return;
                }
            }

            // 判断是否以协议开头
            if (!StringEx.IsRightString(searchWord.ToLower(), @"^(ht|f)tp(s?)"))
            {
                searchWords = "http://" + searchWord.Trim().TrimStart('/');
            }
            if (StringEx.IsUri(searchWords) && searchWord.Contains("."))
            {
                if (NavigateUrlCheck != null)
                {
                    NavigateUrlCheck(this, searchWords);
                }
                this.Navigate(searchWord, null, null);
                IsUserNav = true;
                IsUserNavBrowsed = true;
                return;
            }

            try
            {
                // 打开百度搜索
                this.SearchBaidu(searchWord);
            }
            catch (Exception e)
            {
                Console.WriteLine("textBox KeyDown Key.Enter error: " + e.Message + " " + e.Data);
            }
        }

        /// <summary>
        /// F5 reloads, passing true only when Shift is the sole modifier, so Ctrl+Shift+F5 passes
        /// false. F12 opens developer tools unless the HideTabViewDT setting is "1".
        /// </summary>
        private void TabView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                {
                    this.WebViewContainer.BaseBrowser.Refresh(true);
                }
                else
                {
                    this.WebViewContainer.BaseBrowser.Refresh(false);
                }
            }
            else if (e.Key == Key.F12 && BrowserData.AppSettings.HideTabViewDT != "1")//显示F12调试窗体
            {
                this.WebViewContainer.BaseBrowser.ShowDevTools();
            }
        }

        /// <summary>
        /// Loaded can fire again when the control is re-parented, so IsOpenNew limits the
        /// address-bar focus to the first load of a newly opened tab.
        /// </summary>
        private void TabView_Loaded(object sender, RoutedEventArgs e)
        {
            if(IsOpenNew)
            tabNav.SetFocus();
            IsOpenNew = false;
        }

        /// <summary>
        /// 设置地址
        /// </summary>
        /// <param name="adress"></param>
        public void SetAddress(String adress)
        {
            if (StringEx.IsEmpty(adress)) return;
            if (adress.StartsWith("http://127.0.0.1:" + BrowserData.AppSettings.Port.ToString()))
            {
                return;
            }
            if (!(SetAddressBegin?.Invoke(this, adress) ?? true))
            {
                return;
            }
            this.SetLoadingHandler?.Invoke(this, true);

            tabNav.SetAddress(adress);

            SetAddressEnd?.Invoke(this,adress);
            
        }
        /// <summary>
        /// 设置标题
        /// </summary>
        /// <param name="title"></param>
        /// <param name="newUrl">判断是否为用户操作</param>
        public void SetTitle(string title,string newUrl=null)
        {
            if (StringEx.IsEmpty(title)) return;
            if (title.StartsWith("http://127.0.0.1:" + BrowserData.AppSettings.Port.ToString()))
            {
                return;
            }
            if (!(this.SetTitleBegin?.Invoke(this, title, newUrl) ?? true))
            {
                return;
            }

            this.Title = title;
            this.SetTitleHandler?.Invoke(this, StringEx.CutString(this.Title, 20));

            // 如果不是本地history链接, 则重新记录链接和标题(用于自动提示)
            if (IsUserNav && !StringEx.IsEmpty(newUrl))
            {
                IsUserNav = false;
                var tempUrl = newUrl;
                if (tempUrl.StartsWith("http"))
                {
                    tempUrl = tempUrl.Substring(4).TrimStart('s').Substring(3);
                }
                // An existing key gets the newer title, so each address appears in the history
                // once.
                if (BrowserData.HistoryUrls.ContainsKey(tempUrl))
                {
                    BrowserData.HistoryUrls[tempUrl] = title;
                }
                else
                {
                    BrowserData.HistoryUrls.Add(tempUrl, title);
                }
            }
        }

        /// <summary>
        /// 设置标签模型的标题
        /// </summary>
        public void UpdateTabTitle()
        {
          
        }

        /// <summary>
        /// 设置是否显示正在加载
        /// </summary>
        /// <param name="isLoading"></param>
        public void SetLoading(bool isLoading)
        {
            try
            {
                tabNav.SetLoading(isLoading);
                this.SetLoadingHandler?.Invoke(this, isLoading);
            }
            catch
            {
                return;
            }

        }

        /// <summary>
        /// 设置标签图标
        /// </summary>
        /// <param name="icoUrl"></param>
        /// <param name="isLoading"></param>
        public void SetTabIcon(string icoUrl, bool isLoading)
        {
            this.SetLoading(isLoading);
            Task task = Task.Run(() =>
             {
                 try
                 {
                     lock (this)
                     {
                         // An empty URL or about:blank leaves the current icon, and SetIconHandler
                         // is not raised.
                         if (StringEx.IsEmpty(icoUrl) || icoUrl.Equals("about:blank")) return;
                         if (this.FavIconUrl != icoUrl)
                         {
                             string dir = Path.Combine(BrowserData.UserDataBaseDir, "WebIcons");
                             if (!Directory.Exists(dir))
                             {
                                 Directory.CreateDirectory(dir);
                             }

                             // The query string is cut off before the cache file name is built.
                             if (icoUrl.Contains("?"))
                             {
                                 icoUrl = icoUrl.Substring(0, icoUrl.IndexOf('?'));
                             }
                             dir = Path.Combine(dir, new Uri(icoUrl).Host + icoUrl.Trim().Substring(icoUrl.Length - 4));
                             // 读取
                             if (File.Exists(dir))
                             {
                                 this.IconBuffer = File.ReadAllBytes(dir);
                             }
                             else
                             {
                                 // A failed download returns null, and a result that is not a byte
                                 // array becomes null through the as cast; in either case nothing
                                 // is cached.
                                 WebClient webClient = new WebClient();
                                 // 下载
                                 this.IconBuffer = StaticFunctions.WaitTimeOutContinue(() =>
                                 {
                                     try
                                     {
                                         return webClient.DownloadData(icoUrl);
                                     }
                                     catch
                                     {
                                         return null;
                                     }
                                 }, () => { return false; }, 3000) as byte[];
                                 // 存储
                                 if (this.IconBuffer != null && this.IconBuffer.Length != 0)
                                 {
                                     try
                                     {
                                         // A failed cache write is ignored; the downloaded bytes
                                         // are still shown.
                                         File.WriteAllBytes(dir, this.IconBuffer);
                                     }
                                     catch (Exception)
                                     {
                                     }

                                 }
                             }

                             // 加载到 Image
                             if (this.IconBuffer == null)
                             {
                                 this.SetIconHandler?.Invoke(this, null, null);
                                 return;
                             }
                             using (MemoryStream stream = new MemoryStream(IconBuffer))
                             {
                                 // OnLoad decodes the whole image while the stream is open, so the
                                 // frame stays usable after the using block disposes it.
                                 BitmapDecoder bdf = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                                 this.icon = bdf.Frames[0];
                                 // 执行外部委托
                                 this.SetIconHandler?.Invoke(this, this.icon, icoUrl);
                             }
                         }
                         else
                         {
                             // Same URL as FavIconUrl: the decoded icon already held is handed
                             // back without reading or downloading.
                             this.SetIconHandler?.Invoke(this, this.icon, icoUrl);
                         }
                     }
                 }
                 catch
                 {
                     // Any failure while reading, downloading or decoding reports no icon (null
                     // image and null URL).
                     this.SetIconHandler?.Invoke(this, null, null);

                 }
             });

        }



        /// <summary>
        /// 百度搜索
        /// </summary>
        /// <param name="keyword"></param>
        private void SearchBaidu(string keyword)
        {
            this.Navigate("http://www.baidu.com/", "s?wd=", keyword);
        }

        /// <summary>
        /// 谷歌搜索
        /// </summary>
        /// <param name="keyword"></param>
        private void SearchGoogle(string keyword)
        {
            this.Navigate("http://www.google.cn/", "search?q=", keyword);
        }

        /// <summary>
        /// 页面跳转
        /// </summary>
        /// <param name="url"></param>
        /// <param name="prefix"></param>
        /// <param name="keyword"></param>
        private void Navigate(string url, string prefix, string keyword)
        {
            this.SetLoading(true);
            this.urlToLoad = url;

            if (StringEx.IsEmpty(keyword) || keyword.Length < 1)
            {
                this.WebViewContainer.BaseBrowser.NavigateNoWait(url);
            }
            else
            {
                this.WebViewContainer.BaseBrowser.NavigateNoWait(url + prefix + HttpUtility.UrlEncode(keyword, Encoding.UTF8));
            }
        }

        /// <summary>
        /// UI 极速和兼容模式
        /// </summary>
        /// <param name="browserType"></param>
        /// <returns></returns>
        private bool SetUI(CysaliaBrowserType browserType)
        {
            try
            { 
                tabNav.SetCBtnUI(browserType);
                tabNav.SetAddressTextBoxUI(browserType);

                if (browserType == CysaliaBrowserType.Chrome)
                {
                    this.ModeName.Text = "极速模式";
                }
                else
                {
                    this.ModeName.Text = "兼容模式";
                }

                return true;
            }
            catch(Exception e)
            {
                return false;
            }

        }

        #region IDisposable 成员

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (WebViewContainer != null)
            {
                WebViewContainer.Dispose();
                WebViewContainer = null;
            }

            if (IconBuffer != null)
            {
                IconBuffer = null;
            }

            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Adds one column of the given width and puts control in the column whose index equals the
        /// current child count, so columns and children must only ever be added here. Example: with
        /// two children, the control goes into column 2.
        /// </summary>
        public void AddStatusBar(UserControl control, double width)
        {
            StatusBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(width) });
            Grid.SetColumn(control, StatusBar.Children.Count);
            StatusBar.Children.Add(control);
        }

        public void CanChangeBrowser(bool isEnabled)
        {
            this.tabNav.CBrowserButton.IsEnabled = isEnabled;
        }

        public TabNav GetTabNav()
        {
            return tabNav;
        }

        /// <summary>
        /// TabId is sent as text, together with the engine's current title and URL.
        /// </summary>
        public HtmlDocumentInfo GetDocumentInfo()
        {
            return new HtmlDocumentInfo() { Title = this.BaseBrowser.Title, Url = BaseBrowser.LocationURL, TabId = TabId.ToString() };
        }

        /// <summary>
        /// Takes the browser area's top-left relative to the active main window and adds the
        /// window's Left and Top, giving a position in the same units as the window position,
        /// together with the container's current size.
        /// </summary>
        public Browser.BrowserCore.Models.BoundingRect GetWebViewContainerRect()
        {
            Point relativeLocation = this.WebViewContainer.WebViewContainer.TransformToAncestor(BrowserData.ActiveMainWindow).Transform(new Point(0, 0));
            relativeLocation.Offset(BrowserData.ActiveMainWindow.Left, BrowserData.ActiveMainWindow.Top);
            return new Browser.BrowserCore.Models.BoundingRect() { left = relativeLocation.X, top = relativeLocation.Y, width = this.WebViewContainer.ActualWidth, height = this.WebViewContainer.ActualHeight };
        }

        /// <summary>
        /// Same offset as GetWebViewContainerRect, but when the active main window is maximized a
        /// fixed (-8, -8) is added instead of the window position.
        /// </summary>
        public Point GetWebViewContainerPostion()
        {
            Point relativeLocation = this.WebViewContainer.WebViewContainer.TransformToAncestor(BrowserData.ActiveMainWindow).Transform(new Point(0, 0));
            if (BrowserData.ActiveMainWindow.WindowState != WindowState.Maximized)
            {
                relativeLocation.Offset(BrowserData.ActiveMainWindow.Left, BrowserData.ActiveMainWindow.Top);
            }
            else
            {
                relativeLocation.Offset(-8, -8);
            }
            
            return relativeLocation;
        }

        /// <summary>
        /// Selects this tab in its MainWindow ancestor; nothing happens when the tab is not inside
        /// one.
        /// </summary>
        public void Foucs()
        {
            var parent = this.TryFindParent<MainWindow>();
            if (parent == null)
            {
                return;
            }
            parent.SelectTabByTabView(this);
        }

        public void SetCurPagePercent(string percent)
        {
            this.GetTabNav().SetPagePercennt(percent);
        }

        /// <summary>
        /// Shows the zoom popup while Ctrl is held and hides it on release. The change is queued on
        /// the active main window's dispatcher at Background priority.
        /// </summary>
        private void WebViewContainer_CtrlKeyChanged(BrowserContainer container, bool isKeyDown)
        {
            BrowserData.ActiveMainWindow.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // The popup is sized to the tab only when it opens, not on every repeated key-down
                // report.
                if (isKeyDown&&!this.BrowserPercentPop.IsOpen)
                {
                    this.BrowserPercentPop.SetSize(this.ActualWidth, this.ActualHeight);
                }
                this.BrowserPercentPop.IsOpen = isKeyDown;
            }));
        }

        /// <summary>
        /// Wheel zoom over the popup works only for the Chrome engine. The direction is the sign of
        /// Delta (+1 or -1), passed through the same zoom path used for engine requests, so a
        /// PageZoomLevelHandler subscriber still takes priority.
        /// </summary>
        private void BrowserPercentPop_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if(this.WebViewContainer.BaseBrowser.BrowserType==CysaliaBrowserType.Chrome)
            {
                int flag = e.Delta > 0 ? 1 : -1;
                WebViewContainer_PageZoomLevelHandler(WebViewContainer, flag);
            }
        }
    }
}
