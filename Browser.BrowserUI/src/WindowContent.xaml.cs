/*
 * Hosts the browser window's chrome. Title-bar drag, double-click, minimize, maximize and close
 * are passed on as events for the host window to act on. A tab selection change restyles the old
 * and new tab headers and switches the shared UIViewModel menu and toolbar visibility. Removing
 * the last tab starts the browser's close. The settings, history and download pages are each kept
 * as one cached instance that is either opened in a new tab or re-selected, and other modules can
 * add toolbar buttons and settings items through the public methods.
 */
using Browser.BrowserUI.Controls.DownloadsUI;
using Browser.BrowserUI.Controls.SettingsUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Tabs;
using Browser.Utils.SysCommon;
using Dragablz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Browser.BrowserUI.AllExtensions;
using System.Windows.Controls.Primitives;
using Browser.BrowserUI.Controls;

namespace Browser.BrowserUI
{
    /// <summary>
    /// WindowContent.xaml 的交互逻辑
    /// </summary>
    public partial class WindowContent : UserControl
    {
        /// <summary>
        /// Counts left clicks on the title area for double-click detection. It is reset to 0 either
        /// by a click timer firing after 300 ms or when an even count is reached.
        /// </summary>
        private int ClickCounter = 0;

        /// <summary>
        /// 设置页面
        /// </summary>
        public SettingsPage SettingsPageInstance { get; private set; }

        /// <summary>
        /// 下载页面
        /// </summary>
        private DownloadPage DownloadPageInstance { get; set; }

        /// <summary>
        /// 历史记录页面
        /// </summary>
        private BrowseHistoryControl BrowseHistoryControlInstance { get; set; }

        /// <summary>
        /// 自动填充
        /// </summary>
        public static Popup RememberContentAutoFillPopup { get; private set; }

        /// <summary>
        /// The host window subscribes to these events. This control only raises them and does not
        /// move, resize or close the window itself.
        /// </summary>
        public event Action DragMoveHandler;
        public event Action WindowCloseHandler;
        public event Action WindowHeaderDoubleClicked;
        public event Action<Object, RoutedEventArgs> WindowCloseClick;
        public event Action WindowMinimizeClick;
        public event Action WindowMaximizeClick;
        /// <summary>
        /// Receives the newly selected and the deselected tab models, in that order. Either one may
        /// be null, for example on the first selection, when nothing was deselected.
        /// </summary>
        public event Action<HeaderedItemViewModel, HeaderedItemViewModel> TabDidChangedHandler;

        public WindowContent()
        {
            this.InitializeComponent();
            // Wires the download bar's three actions: show it, open the full download history tab,
            // and hide it.
            this.downloadControl.ShowView += new Action(this.DownloadControl_ShowView);
            this.downloadControl.CheckAllClick += new Action(this.DownloadControl_CheckAllClick);
            this.downloadControl.ClosedClick += new Action(this.DownloadControl_ClosedClick);
        }
        /// <summary>
        /// Only a UserControl named RbContent is searched. The first Popup named AutoFillPopup
        /// found in its logical tree, walked depth-first, is stored in the static property, which
        /// is shared by every WindowContent. If no popup is found, the earlier value is kept, and
        /// any exception during the search is ignored.
        /// </summary>
        private void SetAutoFillPopup(UIElement element)
        {
            try
            {
                if (element is UserControl)
                {
                    UserControl content = element as UserControl;
                    if (content.Name == "RbContent")
                    {
                        // This local shadows the static property of the same name, which is why
                        // the assignment below qualifies it with the class name.
                        var RememberContentAutoFillPopup = content.LogicalTreeDepthFirstTraversal()
                      .OfType<Popup>().FirstOrDefault(a => a.Name == "AutoFillPopup");
                        if (RememberContentAutoFillPopup != null)
                        {
                            WindowContent.RememberContentAutoFillPopup = RememberContentAutoFillPopup;
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        public void AddContentChild(UIElement element)
        {
            // The popup lookup runs before the element joins the panel, so a matching element is
            // registered even if adding it fails.
            SetAutoFillPopup(element);
            WindowPanel.Children.Add(element);
        }

        public void RemoveContentChild(UIElement element)
        {
            WindowPanel.Children.Remove(element);
        }

        /// <summary>
        /// Builds a button holding a 16x16 bitmap and appends it to the end of the toolbar. Here
        /// the tooltip is set on the image, whereas the geometry overloads set it on the button.
        /// </summary>
        public void ToolStackPanelAddImageButton(String ToolTip, ImageSource source, RoutedEventHandler buttonClickHandler)
        {
            Button btn = new Button();
            btn.Style = this.FindResource("ToolStackPanelButtonStyle") as Style;

            Image img = new Image();
            img.Source = source;
            img.Width = 16;
            img.Height = 16;
            img.ToolTip = ToolTip;
            img.Margin = new Thickness(0, 1, 0, 0);
            btn.Content = img;
            btn.Click += buttonClickHandler;
            ToolStackPanel.Children.Add(btn);
        }
        /// <summary>
        /// Draws the icon from a Geometry resource looked up by key, so an unknown key makes
        /// FindResource throw. The button is appended after the existing toolbar buttons.
        /// </summary>
        public void ToolStackPanelAddImageButton(String ToolTip, String geometryKey, RoutedEventHandler buttonClickHandler, String name = "")
        {
            Button btn = new Button();
            if (!String.IsNullOrWhiteSpace(name))
            {
                btn.Name = name;
            }
            btn.Style = this.FindResource("SvgToolStackPanelButtonStyle") as Style;
            btn.SetGeometry((Geometry)this.FindResource(geometryKey));
            btn.ToolTip = ToolTip;
            btn.Click += buttonClickHandler;
            ToolStackPanel.Children.Add(btn);
        }

        /// <summary>
        /// Inserts the button at a chosen position instead of appending. The index must lie between
        /// 0 and the current number of toolbar children.
        /// </summary>
        public void ToolStackPanelAddImageButton(String ToolTip, String geometryKey, RoutedEventHandler buttonClickHandler, int index, String name = "")
        {
            Button btn = new Button();
            if (!String.IsNullOrWhiteSpace(name))
            {
                btn.Name = name;
            }
            btn.Style = this.FindResource("SvgToolStackPanelButtonStyle") as Style;
            // Only the button whose tooltip is exactly this text gets a left-to-right flow
            // direction; all other buttons keep the direction they inherit.
            if (ToolTip == "税务环境检测")
            {
                btn.FlowDirection = FlowDirection.LeftToRight;
            }
            btn.SetGeometry((Geometry)this.FindResource(geometryKey));
            btn.ToolTip = ToolTip;
            btn.Click += buttonClickHandler;
            ToolStackPanel.Children.Insert(index, btn);
        }

        /// <summary>
        /// Only the left button raises the drag request. Any exception thrown by the handler is
        /// swallowed.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    DragMoveHandler?.Invoke();
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Each click increments the counter and starts its own 300 ms timer. Example: a first
        /// click makes the count 1. A second click within 300 ms makes it 2, which is even, so the
        /// double-click event is raised and the count goes back to 0. If the 300 ms pass first, the
        /// timer resets the count to 0, and the next click counts as 1 again.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClickCounter++;
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += (s, e1) =>
            {
                // Disabling the timer inside its own tick makes it fire only once.
                timer.IsEnabled = false;
                ClickCounter = 0;
            };
            timer.IsEnabled = true;
            if (ClickCounter % 2 == 0)
            {
                timer.IsEnabled = false;
                ClickCounter = 0;
                WindowHeaderDoubleClicked?.Invoke();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            WindowCloseClick?.Invoke(sender, e);
        }

        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            // Open download popups are closed before the host window maximizes or minimizes.
            // Close_Click does not do this.
            this.downloadControl.ClosedAllPopup();
            WindowMaximizeClick?.Invoke();
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            this.downloadControl.ClosedAllPopup();
            WindowMinimizeClick?.Invoke();
        }

        /// <summary>
        /// AddedItems[0] is the tab being selected and RemovedItems[0] the tab losing selection.
        /// Each header is restyled: white for the new tab and the TabUnSelectedColor resource for
        /// the old one. The shared menu and toolbar visibility is then set from the new tab's
        /// content type, and finally both models are reported through TabDidChangedHandler.
        /// </summary>
        private void tabcontainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HeaderedItemViewModel newItem = null;
            HeaderedItemViewModel oldItem = null;

            //打开页签事件
            if (e.AddedItems.Count > 0)
            {
                //获取选中的tab页签的窗体
                newItem = e.AddedItems[0] as HeaderedItemViewModel;
                if (newItem != null)
                {
                    Tabs.TabControl tabControl = newItem.Header as Tabs.TabControl;
                    if (tabControl != null)
                    {
                        tabControl.ChangeTabs(Brushes.White, false);
                        tabControl.IsSelected = true;
                    }

                    if (newItem.Content is TabView)
                    {
                        // The model is only rewritten when menu or toolbar visibility differs from
                        // the initial values, so switching between two TabView tabs leaves it
                        // untouched.
                        if (UIViewModel.UIModel.TabMenuShow != UIViewModel._InitTabMenuShow
                            || UIViewModel.UIModel.TabNavToolShow != UIViewModel._InitTabNavToolShow)
                        {
                            UIViewModel.UIModel.TabMenuShow = UIViewModel._InitTabMenuShow;
                            UIViewModel.UIModel.TabNavToolShow = UIViewModel._InitTabNavToolShow;
                            UIViewModel.UIModel.TabBorderShow = Visibility.Visible;
                            UIViewModel.UIModel.TabToolMargin = "";
                            UIViewModel.UIModel.TabMenuMargin = "";
                            UIViewModel.UIModel.TabBorderMargin = "";
                        }
                    }
                    else if (UIViewModel.UIModel.TabMenuShow != Visibility.Collapsed
                        || UIViewModel.UIModel.TabNavToolShow != Visibility.Collapsed)
                    {
                        // Any content that is not a TabView hides the menu, the navigation toolbar
                        // and the border, and clears all three margins.
                        UIViewModel.UIModel.TabMenuShow = Visibility.Collapsed;
                        UIViewModel.UIModel.TabNavToolShow = Visibility.Collapsed;
                        UIViewModel.UIModel.TabBorderShow = Visibility.Collapsed;
                        UIViewModel.UIModel.TabToolMargin = "";
                        UIViewModel.UIModel.TabMenuMargin = "";
                        UIViewModel.UIModel.TabBorderMargin = "";
                    }
                }
            }

            if (e.RemovedItems.Count > 0)
            {
                //获取失去选中状态的tab页签的窗体
                oldItem = e.RemovedItems[0] as HeaderedItemViewModel;
                if (oldItem != null)
                {
                    Tabs.TabControl tabControl = oldItem.Header as Tabs.TabControl;
                    if (tabControl != null)
                    {
                        tabControl.ChangeTabs((SolidColorBrush)this.FindResource("TabUnSelectedColor"), true);
                        tabControl.IsSelected = false;
                    }
                }
            }

            TabDidChangedHandler?.Invoke(newItem, oldItem);
        }

        private void tabcontainer_IsEmptyChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // NewValue is true once the tab container has no tabs left. UserClose is set before
            // WindowCloseHandler runs, so code reading it during the close already sees 1.
            if (e.NewValue == true)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "关闭最后一个页签并关闭浏览器");
                BrowserData.UserClose = 1;
                WindowCloseHandler?.Invoke();
            }
        }

        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the single cached settings page. If it has no TabParent, it is opened in a new
            // tab and refreshed together with all its registered items; otherwise its existing tab
            // is selected. A page created in the else branch is opened but not refreshed here.
            if (SettingsPageInstance != null)
            {
                if (SettingsPageInstance.TabParent == null)
                {
                    TabControlsManager.CreateNewTab(SettingsPageInstance, "设置");
                    SettingsPageInstance.RefreshPageAll();
                }
                else
                {
                    BrowserData.ActiveMainWindow.TabablzControlSelectedItem(SettingsPageInstance.TabParent);
                }
            }
            else
            {
                SettingsPageInstance = new SettingsPage();
                TabControlsManager.CreateNewTab(SettingsPageInstance, "设置");
            }
        }

        /// <summary>
        /// Uses the same open-or-select logic as the settings button, then scrolls the ScrollViewer
        /// named sv to its end. If no such ScrollViewer is found, nothing scrolls.
        /// </summary>
        public void ShowSettingPage()
        {
            if (SettingsPageInstance != null)
            {
                if (SettingsPageInstance.TabParent == null)
                {
                    TabControlsManager.CreateNewTab(SettingsPageInstance, "设置");
                    SettingsPageInstance.RefreshPageAll();
                }
                else
                {
                    BrowserData.ActiveMainWindow.TabablzControlSelectedItem(SettingsPageInstance.TabParent);
                }
            }
            else
            {
                SettingsPageInstance = new SettingsPage();
                TabControlsManager.CreateNewTab(SettingsPageInstance, "设置");
            }
            var sv = SettingsPageInstance.LogicalTreeDepthFirstTraversal()
           .OfType<ScrollViewer>()
           .FirstOrDefault(a => a.Name == "sv");
            sv?.ScrollToEnd();
        }


        /// <summary>
        /// Uses the same single-instance open-or-select pattern as settings, applied to the browse
        /// history page.
        /// </summary>
        private void BrowseHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            if (BrowseHistoryControlInstance != null)
            {
                if (BrowseHistoryControlInstance.TabParent == null)
                {
                    TabControlsManager.CreateNewTab(BrowseHistoryControlInstance, "历史记录");
                    BrowseHistoryControlInstance.RefreshPageAll();
                }
                else
                {
                    BrowserData.ActiveMainWindow.TabablzControlSelectedItem(BrowseHistoryControlInstance.TabParent);
                }
            }
            else
            {
                BrowseHistoryControlInstance = new BrowseHistoryControl();
                TabControlsManager.CreateNewTab(BrowseHistoryControlInstance, "历史记录");
            }
        }

        /// <summary>
        /// Uses the same single-instance open-or-select pattern, applied to the download history
        /// page. The download bar's check-all action also comes here.
        /// </summary>
        private void DownloadHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            if (DownloadPageInstance != null)
            {
                if (DownloadPageInstance.TabParent == null)
                {
                    TabControlsManager.CreateNewTab(DownloadPageInstance, "下载记录");
                    DownloadPageInstance.RefreshPageAll();
                }
                else
                {
                    BrowserData.ActiveMainWindow.TabablzControlSelectedItem(DownloadPageInstance.TabParent);
                }
            }
            else
            {
                DownloadPageInstance = new DownloadPage();
                TabControlsManager.CreateNewTab(DownloadPageInstance, "下载记录");
            }
        }



        public TabMenu TabMenu
        {
            get
            {
                return this.tabMenu;
            }
        }

        /// <summary>
        /// Creates the settings page on demand, so modules can register items before it is ever
        /// shown. The panel's height is grown explicitly by addHeight for each item; for example,
        /// 200 plus 50 gives 250. The item is also registered so that RefreshPageAll reaches it.
        /// </summary>
        public void AddPageSetting(TabContentItem item, double addHeight)
        {
            if (SettingsPageInstance == null)
            {
                SettingsPageInstance = new SettingsPage();
            }
            SettingsPageInstance.PageShowPanel.Height += addHeight;
            SettingsPageInstance.AddToContentItems(item);
            SettingsPageInstance.PageShowPanel.Children.Add(item);
        }

        /// <summary>
        /// Same as AddPageSetting, but for the about section: its height grows by addHeight and the
        /// item is added there.
        /// </summary>
        public void AddAboutBrowserSetting(TabContentItem item, double addHeight)
        {
            if (SettingsPageInstance == null)
            {
                SettingsPageInstance = new SettingsPage();
            }
            SettingsPageInstance.AboutBrowser.Height += addHeight;
            SettingsPageInstance.AddToContentItems(item);
            SettingsPageInstance.AboutBrowser.Children.Add(item);
        }

        /// <summary>
        /// Each call adds another subscription, so passing the same handler twice makes it run
        /// twice.
        /// </summary>
        public void SetPageSettingEvent(Action<Action> ChromeChanging)
        {
            if (SettingsPageInstance == null)
            {
                SettingsPageInstance = new SettingsPage();
            }
            SettingsPageInstance.ChromeChanging += ChromeChanging;
        }

        /// <summary>
        /// The default index of -1 appends the item to the end. Any index of 0 or more inserts it
        /// at that position, so 0 places it first.
        /// </summary>
        public void AddToSettingsPanel(TabContentItem item, int index = -1)
        {
            if (SettingsPageInstance == null)
            {
                SettingsPageInstance = new SettingsPage();
            }
            SettingsPageInstance.AddToContentItems(item);
            if (index > -1)
            {
                SettingsPageInstance.SettingsPanel.Children.Insert(index, item);
            }
            else
            {
                SettingsPageInstance.SettingsPanel.Children.Add(item);
            }
        }

        private void DownloadControl_ShowView()
        {
            this.downloadControl.Visibility = Visibility.Visible;
        }
        private void DownloadControl_CheckAllClick()
        {
            // Reuses the button handler. Null sender and event arguments are fine because that
            // handler does not read them.
            this.DownloadHistoryButton_Click(null, null);
        }
        private void DownloadControl_ClosedClick()
        {
            this.downloadControl.Visibility = Visibility.Collapsed;
        }
    }
}
