/*
 * Runs a browser's main window: a WPF window without a system caption whose content is a
 * WindowContent bar holding a Dragablz tab container bound to tabablzControlModel. Each tab item
 * pairs a TabControl header with either a TabView web page or another user control. Tabs are
 * created through the ApplicationCommands.New binding or the container's NewItemFactory, and every
 * TabView's title, icon, loading and engine events are routed back to its header by finding the
 * item whose Content is that view. Size and state changes recompute header widths and margins.
 * Closing reads BrowserData.UserClose to decide whether to shut the window, hide it, or remove
 * only a tab whose page asked to close.
 */
using Browser.BrowserCore;
using Browser.BrowserUI.AllExtensions;
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Downloads;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Tabs;
using Browser.Utils.PCApi;
using Browser.Utils.SysCommon;
using Dragablz;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using TabControl = Browser.BrowserUI.Tabs.TabControl;

namespace Browser.BrowserUI
{
    /// <summary>
    /// Each instance adds itself to BrowserData.MainWindows in InitWindow and removes itself in
    /// OnClosed, and the application shuts down once that list is empty.
    /// </summary>
    public class MainWindow : Window
    {
        /// <summary>
        /// 窗口bar栏
        /// </summary>
        protected WindowContent WinContent;
        /// <summary>
        /// Win32 mouse message ids; within this class WndProc compares only against WM_LBUTTONDOWN.
        /// </summary>
        protected const int WM_LBUTTONDOWN = 0x0201;//鼠标左键按下的消息
        protected const int WM_RBUTTONDOWN = 0x0204;//鼠标右键按下的消息
        protected const int WM_MBUTTONDOWN = 0x0207;//鼠标中键按下的消息
        /// <summary>
        /// InitTabControl combines the value this field holds at that moment into each header's
        /// YwtLoginCheckAction, so assigning it later does not reach headers that already exist.
        /// </summary>
        public Action<string> YwtLoginCheck;
        /// <summary>
        /// Its Items collection is the tab source: InitWindow sets it as the container's
        /// DataContext, OpenNewTab appends to it, and GetAllTabs copies it.
        /// </summary>
        public TabablzControlModel tabablzControlModel = new TabablzControlModel();

        /// <summary>
        /// The F5 binding refreshes the selected tab only when its content is a TabContent; a
        /// selected web TabView is left alone by this binding.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            // The first delegate is CanExecute and always returns true, so F5 is never disabled.
            var keyBinding = new KeyBinding
            {
                Command = new DelegateCommand(
                    obj => { return true; },
                    obj =>
                    {
                        TabContent tabContent = GetSelectedTabContent() as TabContent;
                        if (tabContent != null)
                        {
                            tabContent.RefreshPageAll();
                        }
                    }),
                Gesture = new KeyGesture(Key.F5)
            };
            this.InputBindings.Add(keyBinding);
            // New TabViews are given this same DataContext in InitTabView, so every tab shares the
            // one UIViewModel.UIModel.
            DataContext = UIViewModel.UIModel;
        }

        /// <summary>
        /// Sets size limits, title, font and icon, then builds WinContent and wires its events.
        /// InitWindow must come last because it reads WinContent.tabcontainer.
        /// </summary>
        private void InitializeComponent()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;//使窗口在启动时出现在屏幕中央
            FontFamily = new FontFamily("Microsoft YaHei");//默认字体设置为微软雅黑
            Title = (string)FindResource("BrowserName");
            Height = 688;
            Width = 1440;
            MinHeight = 125;
            MinWidth = 748;
            this.StateChanged += MainGrid_StateChanged;

            BitmapImage picture = new BitmapImage();
            picture.BeginInit();
            picture.UriSource = new Uri(@"pack://application:,,,/logo.ico");
            picture.EndInit();
            this.Icon = picture;
            WinContent = new WindowContent();
            WinContent.DragMoveHandler += () => DragMove();
            WinContent.WindowCloseHandler += () => Close();
            WinContent.WindowHeaderDoubleClicked += WinContent_WindowMaximizeClick;
            WinContent.WindowCloseClick += Close_Click;
            WinContent.WindowMaximizeClick += WinContent_WindowMaximizeClick;
            WinContent.WindowMinimizeClick += WinContent_WindowMinimizeClick;
            WinContent.TabDidChangedHandler += WinContent_TabDidChangedHandler;
            Content = WinContent;
            InitWindow();
        }

        /// <summary>
        /// Both items are ignored; only the header widths are recomputed, because in narrow layouts
        /// the selected header is sized differently from the rest.
        /// </summary>
        private void WinContent_TabDidChangedHandler(HeaderedItemViewModel arg1, HeaderedItemViewModel arg2)
        {
            TabsSizeAdjust();
        }

        private void WinContent_WindowMinimizeClick()
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Also handles a header double-click. Any state other than Maximized, including Minimized,
        /// switches to Maximized.
        /// </summary>
        private void WinContent_WindowMaximizeClick()
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }


        public bool IsTabEmpty { get { return WinContent.tabcontainer.IsEmpty; } }

        public bool CheckCollection(string url) { return WinContent.tabMenu.CheckCollection(url); }
        /// <summary>
        /// Returns a new list, so callers such as CloseTabs can remove tabs from the source while
        /// they iterate over this copy.
        /// </summary>
        public List<HeaderedItemViewModel> GetAllTabs()
        {
            return tabablzControlModel.Items.ToList();
        }
        /// <summary>
        /// Keeps only items whose content is a TabView, so TabContent pages and other custom
        /// controls are left out.
        /// </summary>
        public List<TabView> GetAllTabViews()
        {
            List<TabView> tabViews = new List<TabView>();
            foreach (var tab in tabablzControlModel.Items)
            {
                if (tab.Content is TabView)
                {
                    tabViews.Add(tab.Content as TabView);
                }
            }
            return tabViews;
        }
        /// <summary>
        /// A TabView is removed and disposed only when urlInclude is blank or its current URL
        /// contains that text. For example, with urlInclude "login", a page at ".../login?x" closes
        /// and ".../home" stays. A TabContent is always removed, and its TabParent back-reference
        /// is cleared.
        /// </summary>
        private void RemoveTab(HeaderedItemViewModel item, string urlInclude = null)
        {
            TabView tabView = item.Content as TabView;
            if (tabView != null)
            {
                //根据url判断是否需要进行关闭，避免进程死锁
                if (String.IsNullOrWhiteSpace(urlInclude) || tabView.BaseBrowser.LocationURL.Contains(urlInclude))
                {
                    WinContent.tabcontainer.RemoveFromSource(item);
                    tabView.Dispose();
                    item.Content = null;
                }
            }
            // After the TabView branch has removed an item its Content is null, so this branch
            // runs only for TabContent items.
            TabContent tabContent = item.Content as TabContent;
            if (tabContent != null)
            {
                WinContent.tabcontainer.RemoveFromSource(item);
                tabContent.TabParent = null;
                item.Content = null;
            }
        }
        /// <summary>
        /// Runs synchronously on the UI thread. It activates the window and selects the first item
        /// whose content is this exact view. When no item matches, the current selection is kept.
        /// </summary>
        public void SelectTabByTabView(TabView tab)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.Activate();
                foreach (HeaderedItemViewModel item in WinContent.tabcontainer.Items)
                {
                    if (item.Content == tab)
                    {
                        WinContent.tabcontainer.SelectedItem = item;
                        return;
                    }
                }
            });
        }
        /// <summary>
        /// 获取当前选中tab页的内容
        /// </summary>
        /// <returns></returns>
        public object GetSelectedTabContent()
        {
            // Dispatcher.Invoke returns the lambda's result and blocks until the UI thread has run
            // it, so this can be called from any thread.
            return this.Dispatcher.Invoke(() =>
            {
                HeaderedItemViewModel headeredItemViewModel = WinContent.tabcontainer.SelectedItem as HeaderedItemViewModel;
                if (headeredItemViewModel != null)
                {
                    return headeredItemViewModel.Content;
                }

                return null;
            });
        }
        /// <summary>
        /// 通过当前tab页的TabId获取TabHeader控件
        /// </summary>
        /// <param name="tabID"></param>
        /// <returns></returns>
        public TabControl GetSelectedTabHeader(string tabID = null)
        {
            return this.Dispatcher.Invoke(() =>
            {
                // A null or empty id means the selected tab. Otherwise the TabView whose TabId
                // string equals the id is used, and items that are not TabViews never match. Null
                // is returned when nothing matches or the header is not a TabControl.
                if (StringEx.IsEmpty(tabID))
                {
                    HeaderedItemViewModel headeredItemViewModel = WinContent.tabcontainer.SelectedItem as HeaderedItemViewModel;
                    if (headeredItemViewModel != null)
                    {
                        return headeredItemViewModel.Header as TabControl;
                    }
                    return null;
                }
                foreach (HeaderedItemViewModel item in WinContent.tabcontainer.Items)
                {
                    TabView tab = item.Content as TabView;
                    if (tab != null)
                    {
                        if (tab.TabId.ToString() == tabID)
                        {
                            return item.Header as TabControl;
                        }
                    }
                }
                return null;
            });
        }
        /// <summary>
        /// 通过当前tab页的TabId获取TabView
        /// </summary>
        /// <param name="tabID"></param>
        /// <returns></returns>
        public TabView GetSelectedTabView(string tabID = null)
        {
            return this.Dispatcher.Invoke(() =>
            {
                // The same lookup as GetSelectedTabHeader, returning the content view instead of
                // its header.
                if (StringEx.IsEmpty(tabID))
                {
                    HeaderedItemViewModel headeredItemViewModel = WinContent.tabcontainer.SelectedItem as HeaderedItemViewModel;
                    if (headeredItemViewModel != null)
                    {
                        return headeredItemViewModel.Content as TabView;
                    }
                    return null;
                }
                foreach (HeaderedItemViewModel item in WinContent.tabcontainer.Items)
                {
                    TabView tab = item.Content as TabView;
                    if (tab != null)
                    {
                        if (tab.TabId.ToString() == tabID)
                        {
                            return tab;
                        }
                    }
                }
                return null;
            });
        }
        public virtual FBaseBrowser GetBrowser(string tabID = null)
        {
            // Null when no TabView matches the id, or when nothing is selected and no id was
            // given.
            return GetSelectedTabView(tabID)?.BaseBrowser;
        }
        public Grid GetLabelGrid()
        {
            return WinContent.labelGrid;
        }
        public TabMenu GetTabMenu()
        {
            return WinContent.tabMenu;
        }
        public TabTool GetTabTool()
        {
            return WinContent.tabTool;
        }
        /// <summary>
        /// 有些页面内部没办法关闭自己，只能通过浏览器后台的方式进行关闭。url视网页情况而定
        /// </summary>
        /// <param name="tabType"></param>
        /// <param name="tabContent"></param>
        /// <param name="urlInclude"></param>
        public void CloseTabsByTabContent(CloseTabType tabType, object tabContent, string urlInclude = null)
        {
            // The item is found by reference equality on its content. Content that is not in the
            // tab list does nothing; otherwise CloseTabs runs exactly as if the header's own menu
            // had been used.
            var tabHeader = GetTabByTabContent(tabContent);
            if (tabHeader == null)
            {
                return;
            }
            CloseTabs(tabType, tabHeader.Header as TabControl, urlInclude);
        }

        /// <summary>
        /// 根据命令改变窗口状态
        /// </summary>
        /// <param name="cmd"></param>
        public void ShowWindow(BrowserWindowStateCmd cmd)
        {
            IntPtr hw2 = new WindowInteropHelper(this).Handle;
            // 3 and 2 are the Win32 ShowWindow commands for maximize and minimize. Front, Activate
            // and any other command all bring the window forward.
            switch (cmd.Cmd)
            {
                case EnmuWindwControl.Max:
                    User32.ShowWindow(hw2, 3);
                    break;
                case EnmuWindwControl.Min:
                    User32.ShowWindow(hw2, 2);
                    break;
                case EnmuWindwControl.ForceClose:
                    Close();
                    break;
                case EnmuWindwControl.Front:
                    SetForegroundWindow();
                    break;
                case EnmuWindwControl.Activate:
                    SetForegroundWindow();
                    break;
                default:
                    SetForegroundWindow();
                    break;
            }
        }

        /// <summary>
        /// 将窗口切换到前台，并让当前标签页获得焦点
        /// </summary>
        public void SetForegroundWindow()///前端调用
        {
            // The window is switched to and then brought to the foreground. After that, keyboard
            // focus goes to the hosted browser control of the selected tab, which happens only
            // when that tab is a TabView.
            IntPtr handel = new WindowInteropHelper(this).Handle;
            User32.SwitchToThisWindow(handel, true);
            User32.SetForegroundWindow(handel);

            TabView tabView = GetSelectedTabView();
            if (tabView != null)
            {
                tabView.WebViewContainer.WebViewContainer.Child.Focus();
            }
        }

        /// <summary>
        /// Matches by reference and returns the first hit, or null.
        /// </summary>
        public HeaderedItemViewModel GetTabByTabContent(object tabContent)
        {
            foreach (HeaderedItemViewModel item in GetAllTabs())
            {
                if (item.Content == tabContent)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The same search as GetThisTab, but public and accepting any object.
        /// </summary>
        public HeaderedItemViewModel GetTabByTabHeader(object tabHeader)
        {
            foreach (HeaderedItemViewModel item in GetAllTabs())
            {
                if (item.Header == tabHeader)
                {
                    return item;
                }
            }
            return null;
        }


        /// <summary>
        /// 考虑后续扩展，将创建和设置的方法分开
        /// </summary>
        /// <param name="url"></param>
        /// <param name="browserType"></param>
        /// <returns></returns>
        protected virtual TabView InitTabView(string url, CysaliaBrowserType browserType)
        {
            // Creation and event wiring are split so that overrides can create the view
            // differently and still share the wiring below.
            TabView view = new TabView(url, browserType);
            view.DataContext = DataContext;
            InitTabView(view);
            return view;
        }
        /// <summary>
        /// 考虑后续扩展，将创建和设置的方法分开
        /// </summary>
        /// <param name="url"></param>
        /// <param name="browser"></param>
        /// <returns></returns>
        protected virtual TabView InitTabView(string url, BrowserContainer browser)///初始化标签页，包括url以及浏览器类型
        {
            // Wraps an already created BrowserContainer instead of creating a browser from a type.
            TabView view = new TabView(url, browser);
            view.DataContext = DataContext;
            InitTabView(view);///初始化标签页
            return view;
        }
        /// <summary>
        /// Subscribes the four view-to-header handlers. If the global menu or toolbar visibility
        /// has drifted from its startup value, all related visibility and margin settings are
        /// restored together, because creating a tab resets the shared layout.
        /// </summary>
        private void InitTabView(TabView tabView)
        {
            tabView.SetTitleHandler += TabView_SetTitleHandler;
            tabView.SetIconHandler += TabView_SetIconHandler;
            tabView.SetLoadingHandler += TabView_SetLoadingHandler;
            tabView.ChangeBrowserTabHandler += TabView_ChangeBrowserTabHandler;
            //任何Tab创建，菜单和工具按钮都要更新格式。因为全局格式状态可能发生变化了
            if (UIViewModel.UIModel.TabMenuShow != UIViewModel._InitTabMenuShow ||
                UIViewModel.UIModel.TabNavToolShow != UIViewModel._InitTabNavToolShow)
            {
                UIViewModel.UIModel.TabMenuShow = UIViewModel._InitTabMenuShow;
                UIViewModel.UIModel.TabNavToolShow = UIViewModel._InitTabNavToolShow;
                UIViewModel.UIModel.TabBorderShow = Visibility.Visible;
                UIViewModel.UIModel.TabToolMargin = "";
                UIViewModel.UIModel.TabMenuMargin = "";
                UIViewModel.UIModel.TabBorderMargin = "";
            }
            // Offsets the page's navigation area by the tab tool's last measured width, together
            // with a fixed 36.
            tabView.SetNavMargin(WinContent.tabTool.DesiredSize.Width, 36);
        }

        /// <summary>
        /// Like the other view handlers below, this returns early when the view has no item yet.
        /// That happens, for example, when OpenNewTab has built the view but not yet added its
        /// item. Once the tab is on CEF the menu text offers reloading in IE mode; otherwise it
        /// offers leaving IE mode.
        /// </summary>
        private void TabView_ChangeBrowserTabHandler(TabView tab, CysaliaBrowserType browserType)
        {
            HeaderedItemViewModel headeredItemViewModel = GetTabByTabContent(tab);
            if (headeredItemViewModel == null)
            {
                return;
            }
            (headeredItemViewModel.Header as TabControl).viewModel.ChangeIEBrowserHeader =
                browserType == CysaliaBrowserType.CEF ? "用IE模式重新加载标签页" : "从IE模式退出标签页";
        }

        /// <summary>
        /// Forwards the page title to the header that owns this view.
        /// </summary>
        private void TabView_SetTitleHandler(TabView tab, string title)
        {
            HeaderedItemViewModel headeredItemViewModel = GetTabByTabContent(tab);
            if (headeredItemViewModel == null)
            {
                return;
            }
            (headeredItemViewModel.Header as TabControl).SetTitle(title);
        }

        /// <summary>
        /// Forwards the loading state to the header that owns this view.
        /// </summary>
        private void TabView_SetLoadingHandler(TabView tab, bool isLoading)
        {
            HeaderedItemViewModel headeredItemViewModel = GetTabByTabContent(tab);
            if (headeredItemViewModel == null)
            {
                return;
            }
            (headeredItemViewModel.Header as TabControl).SetLoading(isLoading);
        }

        /// <summary>
        /// Forwards the icon image and its URL to the header that owns this view.
        /// </summary>
        private void TabView_SetIconHandler(TabView tab, ImageSource icon, string iconUrl)
        {
            HeaderedItemViewModel headeredItemViewModel = GetTabByTabContent(tab);
            if (headeredItemViewModel == null)
            {
                return;
            }
            (headeredItemViewModel.Header as TabControl).SetIcon(icon, iconUrl);
        }


        /// <summary>
        /// Each header raises its close-menu actions into CloseTabs with itself as the target tab,
        /// and the other actions are resolved back to the header's item through GetThisTab.
        /// </summary>
        protected virtual TabControl InitTabControl()
        {
            TabControl tabControl = new TabControl();
            tabControl.UpdateTabTitle += Tab_UpdateTabTitle;
            tabControl.AddFavorites += Tab_AddFavorites;
            tabControl.RefreshHandler += Tab_RefreshHandler;
            tabControl.CloseTabs += CloseTabs;
            tabControl.ChangeIEBrowser += Tab_ChangeIEBrowser;
            tabControl.YwtLoginCheckAction += YwtLoginCheck;
            return tabControl;
        }

        /// <summary>
        /// Asks a web tab to switch engines through ChangeBrowser(false); tabs whose content is not
        /// a TabView are ignored.
        /// </summary>
        private void Tab_ChangeIEBrowser(object sender, TabControl tab)
        {
            HeaderedItemViewModel headeredItemViewModel = GetThisTab(tab);
            TabView view = headeredItemViewModel.Content as TabView;
            if (view != null)
            {
                view.ChangeBrowser(false);
            }
        }

        /// <summary>
        /// Finds the item whose Header is this exact TabControl.
        /// </summary>
        private HeaderedItemViewModel GetThisTab(TabControl tab)
        {
            foreach (HeaderedItemViewModel item in GetAllTabs())
            {
                if (item.Header == tab)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 刷新标签页标题
        /// </summary>
        /// <param name="tab"></param>
        private void Tab_UpdateTabTitle(TabControl tab)
        {
            // Returns without action when the header is no longer in the tab list or its content
            // is not a web view.
            HeaderedItemViewModel headeredItemViewModel = GetThisTab(tab);
            if (headeredItemViewModel != null)
            {
                TabView view = headeredItemViewModel.Content as TabView;
                if (view != null)
                {
                    view.UpdateTabTitle();
                }
            }
        }
        /// <summary>
        /// 添加当前标签到收藏
        /// </summary>
        /// <param name="tab"></param>
        private void Tab_AddFavorites(TabControl tab)
        {
            // Bookmarks the page using the drop element of the view's own navigation bar.
            HeaderedItemViewModel headeredItemViewModel = GetThisTab(tab);
            if (headeredItemViewModel == null)
            {
                return;
            }
            TabView view = headeredItemViewModel.Content as TabView;
            if (view != null)
            {
                view.BookmarkHandler(view.tabNav.drop);
            }
        }
        /// <summary>
        /// A web view reloads its page; a TabContent runs its full page refresh instead.
        /// </summary>
        private void Tab_RefreshHandler(TabControl tab)
        {
            HeaderedItemViewModel headeredItemViewModel = GetThisTab(tab);
            if (headeredItemViewModel == null)
            {
                return;
            }
            TabView view = headeredItemViewModel.Content as TabView;
            if (view != null)
            {
                view.Refresh();
            }
            else
            {
                TabContent content = headeredItemViewModel.Content as TabContent;
                if (content != null)
                {
                    //执行界面的刷新操作
                    content.RefreshPageAll();
                }
            }
        }
        /// <summary>
        /// Works on a copy of the tab list, so indexes stay valid while items are removed. For
        /// example, with five tabs and the current one at index 2, CloseLeftTab removes 0 and 1,
        /// CloseRightTab removes 3 and 4, and CloseOtherTab removes 0, 1, 3 and 4. A header that is
        /// not found ends the call.
        /// </summary>
        private void CloseTabs(CloseTabType tabType, TabControl tab, string urlInclude = null)
        {
            try
            {
                List<HeaderedItemViewModel> items = GetAllTabs();
                int curIndex = items.FindIndex(d => d.Header == tab);
                if (curIndex == -1)
                {
                    return;
                }
                var curHeaderItem = items[curIndex];
                switch (tabType)
                {
                    case CloseTabType.CloseAllTab://关闭所有标签
                        // Every tab, including the current one, is passed with urlInclude, so web
                        // tabs whose URL does not contain the filter stay open.
                        foreach (HeaderedItemViewModel item in items)
                        {
                            RemoveTab(item, urlInclude);
                        }
                        break;
                    case CloseTabType.CloseOtherTab://关闭其它标签
                        int count = items.Count;
                        for (int i = 0; i < count; i++)
                        {
                            if (i != curIndex)
                            {
                                RemoveTab(items[i], urlInclude);
                            }
                        }
                        break;
                    case CloseTabType.CloseLeftTab://关闭左侧标签
                        // The left-side and right-side cases do not pass urlInclude, so every tab
                        // on that side is removed whatever its URL.
                        int leftCount = items.Count;
                        for (int i = 0; i < leftCount; i++)
                        {
                            if (i < curIndex)
                            {
                                RemoveTab(items[i]);
                            }
                        }
                        break;
                    case CloseTabType.CloseRightTab://关闭右侧标签
                        int rightCount = items.Count;
                        for (int i = 0; i < rightCount; i++)
                        {
                            if (i > curIndex)
                            {
                                RemoveTab(items[i]);
                            }
                        }
                        break;
                    // Closes only the target tab without asking, still honouring urlInclude.
                    case CloseTabType.GeneratedTabs://关闭业务生成的标签，不询问
                        RemoveTab(items[curIndex], urlInclude);
                        break;
                    case CloseTabType.CloseCurrentTab://关闭当前标签
                        // Closing the only tab asks first. The button arrays are "yes" then "no",
                        // and "yes" is the left button, whose click raises the cancel handler:
                        // it removes the tab and closes the browser as its close button does.
                        if (tabablzControlModel.Items.ToList().Count == 1)
                        {
                            // Shown in a modal mask at half opacity. The click and close handlers
                            // only remove the mask and leave the tab open.
                            CustomNoticeControl confirmDialog = new CustomNoticeControl("是否关闭浏览器？", "提示", new String[] { "是", "否" }, OptionType.WARNING_MESSAGE, true);
                            confirmDialog.ClickEventHandler += (s1, e1) =>
                            {
                                MaskHelper.CloseMask();
                            };
                            confirmDialog.CloseEventHandler += (s1, e1) =>
                            {
                                MaskHelper.CloseMask();
                            };
                            confirmDialog.CancelEventHandler += (s1, e1) =>
                            {
                                MaskHelper.CloseMask();
                                // Uses the copied list and index captured when the menu was used,
                                // then runs the normal close-button path.
                                RemoveTab(items[curIndex]);
                                Close_Click(this, null);
                            };
                            MaskHelper.ShowMask(confirmDialog, null, 0.5);
                        }
                        else
                        {
                            RemoveTab(items[curIndex]);
                        }
                        break;
                }
                // Runs after every case. For the single-tab dialog it runs before the user
                // answers. When an exception is caught and logged below, this step is skipped.
                TabsSizeAdjust();
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Tab栏右键关闭Tab失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Used only to run MainGrid_StateChanged once during InitWindow.
        /// </summary>
        private event EventHandler WindowStateChangeHandler;

        /// <summary>
        /// 初始化窗口
        /// </summary>
        protected void InitWindow()
        {
            // Registers this window globally; OnClosed removes it again.
            BrowserData.MainWindows.Add(this);

            // Executing ApplicationCommands.New on this window with an OpenTabCommandParameters
            // argument ends up in OpenNewTab.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.New, OpenNewTab));//创建新标签页

            // 注册事件
            Loaded += MainWindow_Loaded;
            Activated += MainWindow_Activated;
            SizeChanged += MainWindow_SizeChanged;

            SourceInitialized += MainWindow_SourceInitialized;

            // A zero caption height with no Aero buttons removes the system title bar; dragging
            // and the window buttons come from WinContent instead.
            WindowChrome windowChrome = new WindowChrome();
            WindowChrome.SetWindowChrome(this, windowChrome);
            windowChrome.CaptionHeight = 0;
            windowChrome.UseAeroCaptionButtons = false;

            // Dragablz calls this factory when the user adds a tab from the container itself.
            WinContent.tabcontainer.NewItemFactory = NewTabItem;

            WinContent.tabcontainer.DataContext = tabablzControlModel;

            // The default "true" means a missing ini key also starts the window maximized.
            if (StringEx.ExToBool(IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsMaximizeWhenPowerOn", "true")))
            {
                WindowState = WindowState.Maximized;
            }

            WindowStateChangeHandler += MainGrid_StateChanged;
            // Invoked directly with null arguments so that the margin and maximize icon match the
            // state chosen above without waiting for a state event.
            WindowStateChangeHandler(null, null);
        }

        /// <summary>
        /// 新建标签页
        /// </summary>
        private Func<HeaderedItemViewModel> NewTabItem
        {
            // Each call builds a fresh header and view pair for an empty URL. The engine is CEF
            // when DefaultBrowser is "Chrome" and IE11 otherwise, and IsOpenNew marks the view as
            // a blank new tab.
            get
            {
                return new Func<HeaderedItemViewModel>(() =>
                {
                    var directIE = BrowserData.AppSettings.DefaultBrowser == "Chrome" ? CysaliaBrowserType.CEF : CysaliaBrowserType.IE11;

                    TabControl tabControl = InitTabControl();
                    tabControl.BrowserType = directIE;
                    tabControl.SetTitle("新建标签页");
                    TabView tabView = InitTabView("", directIE);
                    tabView.IsOpenNew = true;
                    return new HeaderedItemViewModel
                    {
                        Header = tabControl,
                        Content = tabView
                    };
                });

            }
        }

        /// <summary>
        /// 创建新标签页（通过command触发）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenNewTab(object sender, ExecutedRoutedEventArgs e)
        {
            // Picks the content three ways. A BrowserContainer is wrapped in a TabView. Any other
            // non-null control is shown as is and marked NotWebTab. No control means a new TabView
            // with the requested engine. Exceptions are logged and no tab is added.
            try
            {
                // 获取创建新标签页的Command参数，暂未定义新标签页的标题，因此使用url作为标签标题
                OpenTabCommandParameters commandParams = (OpenTabCommandParameters)e.Parameter;
                if (commandParams == null)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "OpenNewTab：commandParams is null");
                }
                TabControl tabControl = InitTabControl();
                tabControl.SetTitle(commandParams.Title);
                if (commandParams.IconSource != null)
                {
                    tabControl.SetIcon(commandParams.IconSource, "");
                }
                UserControl userControl;
                if (commandParams.Control is BrowserContainer)//网页格式打开Tab
                {
                    var browser = (BrowserContainer)commandParams.Control;
                    userControl = InitTabView(commandParams.Url, browser);
                    tabControl.BrowserType = browser.BrowserType;
                }
                else if (commandParams.Control != null)//自定义页面格式
                {
                    userControl = commandParams.Control;
                    tabControl.TabType = TabType.NotWebTab;
                }
                else//初始页面
                {
                    userControl = InitTabView(commandParams.Url, commandParams.BrowserType);
                    tabControl.BrowserType = commandParams.BrowserType;
                }
                HeaderedItemViewModel headeredItemViewModel = new HeaderedItemViewModel
                {
                    Header = tabControl,
                    Content = userControl,
                    IsSelected = true,
                };

                // Gives a TabContent its back-reference to the item; RemoveTab clears it again.
                if (userControl is TabContent)
                {
                    (userControl as TabContent).TabParent = headeredItemViewModel;
                }
                tabablzControlModel.Items.Add(headeredItemViewModel);
                TabablzControl tab = WinContent.tabcontainer;
                // The new item was appended to Items, so the last index selects it.
                tab.SelectedIndex = tab.Items.Count - 1;
            }
            catch (Exception ex)//这部分的错误不应该发生
            {
                LogManager.WriteException(LOGLEVEL.ERROR, "OpenNewTab：", ex, 0);
            }
        }

        /// <summary>
        /// 窗口已经加载
        /// </summary>
        protected virtual void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Rendering for this window is forced into software mode before any tab is created.
            var hwndSource = (HwndSource)PresentationSource.FromVisual(this);
            hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            // With no settings loaded, the ?. yields IE11, a blank tab is opened, and default
            // settings are written to settings.json in the working directory. Write errors only
            // reach the console.
            if (BrowserData.AppSettings == null)
            {
                var initTabViewCmdPars = new OpenTabCommandParameters("", "新建标签页", "#FFF9F9F9", BrowserData.AppSettings?.DefaultBrowser == "Chrome" ? CysaliaBrowserType.CEF : CysaliaBrowserType.IE11);
                ApplicationCommands.New.Execute(initTabViewCmdPars, this);
                //If there's no usable settings, create a new settings file and save the current settings
                try
                {
                    BrowserData.AppSettings = new AppSetting
                    {
                        SE = "Google",
                        Start = "",
                    };

                    var initSettings = JsonConvert.SerializeObject(BrowserData.AppSettings);
                    System.IO.File.WriteAllText("settings.json", initSettings);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("On first load settings save error: " + ex.Message);
                }

            }
            else
            {
                // The emptiness check uses the active main window, or this one when none is
                // recorded, but the blank tab is always opened in this window. The selected tab of
                // the checked window then navigates to the Start page.
                MainWindow windows = BrowserData.ActiveMainWindow ?? this;
                if (windows.IsTabEmpty)
                {
                    var directIE = BrowserData.AppSettings.DefaultBrowser == "Chrome" ? CysaliaBrowserType.CEF : CysaliaBrowserType.IE11;
                    ApplicationCommands.New.Execute(new OpenTabCommandParameters("", "新建标签页", "#FFF9F9F9", directIE), this);
                    windows.GetSelectedTabView()?.BaseBrowser?.NavigateNoWait(Convert.ToString(BrowserData.AppSettings.Start));
                }
            }
            // Runs after loading because the container's template parts exist only once the
            // template has been applied.
            AdjustTabcontainerStyle();
        }
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TabsSizeAdjust();
        }

        /// <summary>
        /// Keeps BrowserData.ActiveMainWindow on the most recently activated window, which
        /// MainWindow_Loaded reads, and notifies the download tool.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            if (BrowserData.ActiveMainWindow != this)
            {
                BrowserData.ActiveMainWindow = this;
            }
            DownloadTool.GetInstance().WindowActivatedHandler?.Invoke();
        }
        /// <summary>
        /// Maximized gives an 8-pixel margin and the restore icon. Normal gives no margin, the
        /// maximize icon, and a possible shrink to fit the screen. Minimized changes nothing.
        /// </summary>
        private void MainGrid_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                WinContent.WindowPanel.Margin = new Thickness(8);
                IconElementAssist.SetGeometry(WinContent.Maximize, (Geometry)FindResource("UnMaximizeGeometry"));
            }
            if (WindowState == WindowState.Normal)
            {
                WinContent.WindowPanel.Margin = new Thickness(0);
                IconElementAssist.SetGeometry(WinContent.Maximize, (Geometry)FindResource("MaximizeGeometry"));
                updateSmallResolution();
            }
        }

        /// <summary>
        /// Applies only when the window is at least as tall as the primary screen. For a 1920x1040
        /// work area and a Height of 1080, it sets Top 0, Height 1040 and Width 1536, which is 80
        /// percent of the work-area width.
        /// </summary>
        private void updateSmallResolution()
        {
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;

            if (SystemParameters.PrimaryScreenHeight <= Height)
            {
                Top = 0;
                Height = screenHeight; ;
                Width = screenWidth * 0.8;
            }
        }

        public void TabsSizeAdjust()
        {
            TabablzControl tabControl = WinContent.tabcontainer;
            // A window that fills the work area in either direction gets the compact header: a
            // 37-pixel label row, a 1-pixel top margin and a TabsSizeAdjust flag of 1. Otherwise
            // it gets 41 pixels, a 5-pixel margin, a flag of 0 and a 77-pixel menu offset.
            if (ActualWidth >= System.Windows.SystemParameters.WorkArea.Size.Width ||
                ActualHeight >= System.Windows.SystemParameters.WorkArea.Size.Height)
            {
                WinContent.labelGrid.Height = 37;
                UIViewModel.UIModel.TabsSizeAdjust = 1;
                tabControl.Margin = new Thickness(0, 1, 0, 1);
            }
            else
            {
                WinContent.labelGrid.Height = 41;
                GetTabMenu().Margin = new Thickness(0, 77, 0, 0);
                UIViewModel.UIModel.TabsSizeAdjust = 0;
                tabControl.Margin = new Thickness(0, 5, 0, 1);
            }
            // Neighbouring headers may overlap by 16 pixels per gap, so n tabs gain (n - 1) * 16
            // of space. For example, ten tabs gain 144.
            double topBorderWidth = (tabControl.Items.Count - 1) * 16;
            ////有几个按钮暂时进行了隐藏，导致标题宽度计算错误;累加计算前按钮宽度以降低复杂性
            double usedWidth = 16 + (double)FindResource("BrowserLeftTopWidth") + 32 + 8 + 21 + (double)FindResource("RightTopButtonWidth") * WinContent.ToolStackPanel.Children.OfType<Button>().Count(x => x.Visibility == Visibility.Visible);
            // A new TabControl is created only to read the default header width. Suppose usedWidth
            // were 400 with ten tabs in a 1440-wide window: the available width is 1440 - 400 +
            // 144 = 1184. If ten default widths exceed that, each header gets 118.4.
            if (tabControl.Items.Count * new TabControl().Width > ActualWidth - usedWidth + topBorderWidth)
            {
                var newWidth = (ActualWidth - usedWidth + topBorderWidth) / tabControl.Items.Count;
                foreach (HeaderedItemViewModel headeredItemViewModel in tabControl.Items)
                {
                    TabControl tabControl1 = headeredItemViewModel.Header as TabControl;
                    // Below 94 pixels, the selected header is kept at least 35 plus 18 per option
                    // view wide, so three option views give 89. Other headers shrink their side
                    // padding in proportion, so 47 pixels gives 11.5, and their last column is
                    // collapsed to zero.
                    if (newWidth < 94)
                    {
                        if (tabControl1.IsSelected)
                        {
                            int optionWidth = 35 + tabControl1.OptionViewsStackPanel.Children.Count * 18;
                            tabControl1.Width = newWidth < optionWidth ? optionWidth : newWidth;
                            (headeredItemViewModel.Header as TabControl).SetTabControls(new Thickness(0, 0, 18, 0), new Thickness(23, 10, 0, 8), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Auto));
                        }
                        else
                        {
                            tabControl1.Width = newWidth;
                            (headeredItemViewModel.Header as TabControl).SetTabControls(new Thickness(0, 0, 18, 0), new Thickness(23 * newWidth / 94, 10, 23 * newWidth / 94, 8), new GridLength(1, GridUnitType.Star), new GridLength(0, GridUnitType.Pixel));
                        }

                    }
                    else
                    {
                        tabControl1.Width = newWidth;
                        (headeredItemViewModel.Header as TabControl).SetTabControls(new Thickness(0, 0, 18, 0), new Thickness(23, 10, 0, 8), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Auto));
                    }

                }
            }
            else
            {
                // When everything fits, every header returns to the default width and the standard
                // padding and columns.
                var newWidth = new TabControl().Width;
                foreach (HeaderedItemViewModel headeredItemViewModel in tabControl.Items)
                {
                    (headeredItemViewModel.Header as TabControl).Width = newWidth;
                    (headeredItemViewModel.Header as TabControl).SetTabControls(new Thickness(0, 0, 18, 0), new Thickness(23, 10, 0, 8), new GridLength(1, GridUnitType.Star), new GridLength(1, GridUnitType.Auto));
                }
            }
        }
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // The hook can only be added once the native window handle exists, which is why it is
            // done on SourceInitialized.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(new HwndSourceHook(WndProc));
        }


        /// <summary>
        /// 获取窗体类型为系统类型
        /// </summary>
        private bool IsSystemCommand = false;//标记是否为系统命令关闭程序

        /// <summary>
        /// A WM_SYSCOMMAND sets the flag, and only the very next message is tested. If that message
        /// is 0x0010 (WM_CLOSE), it is logged as a taskbar close and UserClose becomes -1, which
        /// OnClosing lets through. The flag is then cleared. Zero is returned and handled is never
        /// set, so WPF still processes every message.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (IsSystemCommand)
            {
                if (msg == 0x0010)//任务栏上的右键关闭
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, "任务栏右键关闭浏览器");
                    BrowserData.UserClose = -1;///右键浏览器关闭时，值为-1
                }
                IsSystemCommand = false;
            }
            if (msg == 0x0112)//WM_SYSCOMMAND
            {
                IsSystemCommand = true;
            }
            else if (msg == WM_LBUTTONDOWN)
            {
                // A left click above the autofill popup's top edge or below its bottom edge closes
                // it; horizontal position is not checked.
                if (WindowContent.RememberContentAutoFillPopup != null && WindowContent.RememberContentAutoFillPopup.IsOpen)
                {
                    FrameworkElement childElement = WindowContent.RememberContentAutoFillPopup.Child as FrameworkElement;
                    Point point = Mouse.GetPosition(WindowContent.RememberContentAutoFillPopup.Child);
                    if (point.Y <= 0 || (childElement != null && point.Y >= childElement.ActualHeight))
                    {
                        WindowContent.RememberContentAutoFillPopup.IsOpen = false;
                    }
                }
            }
            return IntPtr.Zero;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Removal comes first so that the count check sees whether any other browser window is
            // still open.
            BrowserData.MainWindows.Remove(this);
            // 关闭后，如果没有浏览器窗口，结束程序
            base.OnClosed(e);
            if (BrowserData.MainWindows.Count == 0)
            {
                Application.Current.Shutdown();
            }
        }


        protected override void OnClosing(CancelEventArgs e)
        {
            // UserClose values 1 (close button), -1 (taskbar close) and 2 close the window
            // directly, after the HideDoBeforeClosed hook.
            if (BrowserData.UserClose == 1 || BrowserData.UserClose == 2 || BrowserData.UserClose == -1)//浏览器直接关闭
            {
                HideDoBeforeClosed();
            }
            else
            {
                // In every other case closing is cancelled first. With exactly one tab, the window
                // closes only if that TabView reports IsClosedBrowser.
                e.Cancel = true;
                try
                {
                    TabablzControl tc = WinContent.tabcontainer;
                    var outerList = tc.ItemsSource as System.Collections.ObjectModel.ObservableCollection<HeaderedItemViewModel>;
                    var selectedItem = tc.SelectedItem as HeaderedItemViewModel;
                    if (outerList != null && outerList.Count == 1)
                    {
                        var theTabView = outerList[0].Content as TabView;
                        if (theTabView != null && theTabView.IsClosedBrowser)
                        {
                            e.Cancel = false;
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "最后一个页签被网页关闭，将关闭浏览器");
                            HideDoBeforeClosed();
                        }
                        else
                        {
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "网页退出进程，但非当前页签");
                        }
                    }
                    else
                    {
                        // With several tabs, the walk starts at the selected tab and moves left
                        // down to index 1. The first tab whose view reports IsClosedBrowser is
                        // removed and disposed, and the window stays open. Any exception is
                        // swallowed, leaving the close cancelled.
                        for (int i = outerList.IndexOf(selectedItem); i > 0; i--)
                        {
                            var tabV = outerList[i].Content as TabView;
                            if (tabV != null && (selectedItem.Content as TabView).IsClosedBrowser)
                            {
                                LogManager.WriteLogEx(LOGLEVEL.INFO, "网页退出进程，将关闭对应页签");
                                var tabV1 = selectedItem.Content as TabView;
                                tc.RemoveFromSource(selectedItem);
                                if (tabV1 != null)
                                {
                                    tabV1.Dispose();
                                }
                                break;
                            }
                            selectedItem = outerList[i - 1];
                        }
                    }
                }
                catch
                {
                }
            }
            base.OnClosing(e);
        }
        /// <summary>
        /// Empty hook for derived windows; it runs only when a close is allowed through.
        /// </summary>
        protected virtual void HideDoBeforeClosed()
        {
        }

        /// <summary>
        /// Lets derived windows replace the CloseType value read from the ini file.
        /// </summary>
        protected virtual string OnCloseClick(string closeType)
        {
            return closeType;
        }

        /// <summary>
        /// 浏览器关闭按钮隐藏或退出
        /// </summary>
        protected void Close_Click(object sender, RoutedEventArgs e)
        {
            // Only "1" closes the window, and it sets UserClose to 1 first so that OnClosing does
            // not cancel. Anything else, including the empty default, hides the window. A hidden
            // window stays in MainWindows, so the application keeps running.
            string closeType = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "CloseType", "");

            closeType = OnCloseClick(closeType);
            if (closeType == "1")
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "点击关闭浏览器");
                BrowserData.UserClose = 1;
                this.Close();
            }
            else
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "点击隐藏浏览器");
                this.Hide();
            }
        }

        // 用于修改Tab标签的一些视图层次问题
        protected void AdjustTabcontainerStyle()
        {
            // Template parts are looked up by name; a missing part is skipped and any error is
            // swallowed.
            try
            {
                TabablzControl tabControl = WinContent.tabcontainer;
                DragablzItemsControl tabHeaderItems =
                        tabControl.Template?.FindName("PART_HeaderItemsControl", tabControl) as DragablzItemsControl;
                // The header strip starts 68 pixels before BrowserLeftTopWidth ends; a resource
                // value of 200 gives a left margin of 132. The margin is assigned only when it
                // differs.
                var marginLeft = (double)FindResource("BrowserLeftTopWidth") - 60 - 8;
                if (tabHeaderItems != null)
                {
                    if (tabHeaderItems.Margin.Left != marginLeft)
                        tabHeaderItems.Margin = new Thickness(marginLeft, 0, 0, 0);
                }
                Button defaultAddButton =
                    tabControl.Template?.FindName("DefaultAddButton", tabControl) as Button;
                if (defaultAddButton != null)
                {
                    // The add button's visibility follows the same TabNavToolShow flag as the
                    // navigation tools, and it gets the web-label style.
                    defaultAddButton.Visibility = UIViewModel.UIModel.TabNavToolShow;
                    defaultAddButton.Style = Application.Current.Resources["WebLabelAddButtonStyle"] as Style;
                    defaultAddButton.Margin = new Thickness(4, -3, 0, 0);
                }
            }
            catch { }
        }

        /// <summary>
        /// Lazily yields the object, then each visual parent up to the root. Because this is an
        /// iterator, the null check runs only when enumeration starts.
        /// </summary>
        public IEnumerable<DependencyObject> VisualTreeAncestory(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");
            while (dependencyObject != null)
            {
                yield return dependencyObject;
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }

        /// <summary>
        /// 设置TabHeader 的Panel rigiht属性
        /// </summary>
        /// <param name="thickness">属性</param>
        public void SetTabHeaderItemsControlPadding(Thickness thickness)
        {
            // 获取TabControl对象是
            TabablzControl tabControl = WinContent.tabcontainer;

            // Reads the Dragablz control's non-public _dragablzItemsControl field by reflection
            // and sets its padding. When there are no tabs, nothing is done.
            if (tabControl.Items.Count != 0)
            {

                // 获取_dragablzItemsControl（类Type.FullName：Dragablz.TabablzControl）属性对应的对象
                object itemsContainer = tabControl.GetType()
                    .GetField("_dragablzItemsControl", System.Reflection.BindingFlags.NonPublic |
                      System.Reflection.BindingFlags.Instance).GetValue(tabControl);

                // 强制转换为DragablzItemsControl（类Type.FullName：Dragablz.DragablzItemsControl）对象
                DragablzItemsControl dragablzItemsControl = itemsContainer as DragablzItemsControl;

                // 设置属性
                dragablzItemsControl.Padding = thickness;

            }

        }

        public void TabablzControlSelectedItem(HeaderedItemViewModel headeredItemViewModel)
        {

            // Selects the item through Dragablz, then restacks the headers.
            TabablzControl.SelectItem(headeredItemViewModel);
            try
            {
                TabControl tabControl = headeredItemViewModel.Header as TabControl;
                //选中的dragablzItem
                DragablzItem selectedTabControlParentDragablzItem = tabControl.Parent as DragablzItem;
                //所有的dragablzItem
                List<DragablzItem> dragablzItems = this.WinContent.tabcontainer.Items.Cast<HeaderedItemViewModel>().ToList()
                    .Select(a => (a.Header as TabControl).Parent)
                    .Cast<DragablzItem>()
                    .ToList();
                // The selected header gets int.MaxValue and the others count down in list order.
                // With three tabs and the second selected, the second gets MaxValue, the first
                // MaxValue-1 and the third MaxValue-2. The selected header is therefore drawn
                // above its overlapping neighbours. Any error is swallowed.
                int zIndex = int.MaxValue;
                Panel.SetZIndex(selectedTabControlParentDragablzItem, zIndex);
                dragablzItems.ForEach(d =>
                {
                    if (d != selectedTabControlParentDragablzItem)
                    {
                        zIndex--;
                        Panel.SetZIndex(d, zIndex);
                    }
                });

            }
            catch { }

        }
    }
}
