/*
 * Implements the header of one browser tab: title, favicon, loading spinner, hover and selection
 * styling, and the context-menu and mouse actions. Closing, refreshing, favoriting, IE-mode
 * switching and selection changes are not handled here; they are raised as events for the hosting
 * window, which decides what to do. Whenever the favicon is set, InsertBrowesRecord walks up the
 * visual tree to the Dragablz item and its TabView, filters out reloads and non-web tabs, and
 * writes a browse-history row on a background task. That task in turn updates TabType and
 * OldWebAddress, which the next call reads to tell a reload from a new page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Browser.BrowserUI.Helpers;
using System.IO;
using Dragablz;
using System.Linq;
using System.Collections.Generic;
using Browser.BrowserUI.Models;
using System.Threading.Tasks;
using Browser.Utils.SysCommon;

namespace Browser.BrowserUI.Tabs
{
    /// <summary>
    /// TabControl.xaml 的交互逻辑
    /// </summary>
    public partial class TabControl : UserControl
    {
        /// <summary>
        /// Keys are the titles of built-in function tabs, values are resource-name prefixes;
        /// ChangeTabs appends "_white" or "_blue" plus ".png" to pick the icon matching the
        /// selection state.
        /// </summary>
        static Dictionary<string, string> FunctionTabDictionary = new Dictionary<string, string>
        {
            { "设置", "tab_setting" },
            { "历史记录", "tab_history" },
            { "下载记录", "tab_download" },
            { "申报记录","tab_sbls" }
        };

        public string CurrentFavIconUrl { get; set; }

        public string FavIconUrl;

        public bool IsSelected;

        /// <summary>
        /// Z-index the Dragablz item had before MouseEnter raised it; MouseLeave restores it unless
        /// it is 0.
        /// </summary>
        private int oldZIndex;

        /// <summary>
        /// Drives the history filter in InsertBrowesRecord; it starts as Unknow and is switched to
        /// WebSuccessLoaded after the first recorded page.
        /// </summary>
        private TabType tabType = TabType.Unknow;

        public TabType TabType
        {
            get { return tabType; }
            set
            {
                tabType = value;
                // viewModel is created in the constructor, so the null check only matters if the
                // public field is later cleared; NotWebTab hides both the favorites and IE-switch
                // menu items.
                if (tabType == TabType.NotWebTab & viewModel != null)
                {
                    viewModel.AddFavoritesShow = Visibility.Collapsed;
                    viewModel.ChangeIEBrowserShow = Visibility.Collapsed;
                }
            }
        }

        public BrowserCore.CysaliaBrowserType BrowserType
        {
            set
            {
                if (this.viewModel != null)
                {
                    // Write-only: sets the context-menu caption so it offers IE mode while the tab
                    // is WEB, and offers leaving IE mode for any other browser type.
                    this.viewModel.ChangeIEBrowserHeader = value == BrowserCore.CysaliaBrowserType.WEB ? "用IE模式重新加载标签页" : "从IE模式退出标签页";
                }
            }
        }

        /// <summary>
        /// Private event wired to CloseTab_Click in the constructor, so a middle click goes through
        /// the same path as the close menu item.
        /// </summary>
        private event EventHandler<MouseButtonEventArgs> TabCloseEventHandler;

        /// <summary>
        /// 标签宽度从零变为非零时触发
        /// </summary>
        public event Action<TabControl> UpdateTabTitle;

        /// <summary>
        /// 加入收藏夹事件
        /// </summary>
        public event Action<TabControl> AddFavorites;

        /// <summary>
        /// 刷新界面
        /// </summary>
        public event Action<TabControl> RefreshHandler;

        /// <summary>
        /// 关闭标签的事件
        /// </summary>
        public event Action<CloseTabType, TabControl, string> CloseTabs;

        public event Action<Object, TabControl> ChangeIEBrowser;

        /// <summary>
        /// 切换标签事件
        /// </summary>
        /// <param name="param">是否为当前选中标签</param>
        /// <param name="arg2">当前标签</param>
        public event Action<bool, TabControl> ChangeTabsHandler;

        /// <summary>
        /// Bound as DataContext; its visibility and header properties control the context-menu
        /// items.
        /// </summary>
        public TabControlModel viewModel;

        /// <summary>
        /// Address recorded by the last history write; compared with the current address to skip
        /// reloads.
        /// </summary>
        public string OldWebAddress { get; set; }

        public TabControl()
        {
            InitializeComponent();


            TabCloseEventHandler += CloseTab_Click;
            viewModel = new TabControlModel();
            // Menu visibility is copied from the global UI model once at construction, so later
            // changes to those global values do not reach existing tabs.
            viewModel.AddFavoritesShow = UIViewModel.UIModel.CollectBtnShow;
            viewModel.ChangeIEBrowserShow = UIViewModel.UIModel.CBtnShow;
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Supplied by the host; receives the selected tab's address when tabs are switched in the
        /// mode checked by ChangeTabYwtLoginCheck.
        /// </summary>
        public Action<string> YwtLoginCheckAction;

        #region 对外开放设置
        
        public void InsertOptionViews(int index, UIElement element)
        {
            // Inserts into the header's option panel at the given position; index must be between
            // 0 and the current child count or Insert throws.
            OptionViewsStackPanel.Children.Insert(index, element);
        }

        public void SetTitle(string title)
        {
            label_TabTitle.Content = title;
        }

        public string GetTitle()
        {
            return label_TabTitle.Content as string;
        }

        public static long GetDateTimeToTimestamp(DateTime datetime)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Milliseconds between the Unix epoch and the given value, with a fixed constant
            // subtracted; DateTime.Now is passed in, so the count is based on local time.
            return (long)(datetime - dt).TotalMilliseconds - 1657790903465;
        }

        public void InsertBrowesRecord(string iconUrl)
        {
            try
            {
                //获取TabItem，获取到里面的TabView
                var dragablzItem = VisualTreeAncestory(this).OfType<DragablzItem>().FirstOrDefault();
                if (dragablzItem != null)
                {
                    var headTabView = dragablzItem.DataContext as HeaderedItemViewModel;
                    if (headTabView != null)
                    {
                        var tabView = headTabView.Content as TabView;
                        //标题和地址都一样的不插入
                        if (this.TabType == TabType.Unknow)
                        {
                            // An untyped tab whose title still equals its address is treated as
                            // not yet titled and is not recorded.
                            if (tabView.Title == tabView.tabNav.Address)
                            {
                                return;
                            }
                        }
                        else if (this.TabType == TabType.NotWebTab)
                        {
                            //非网页标签，不插入浏览记录
                            return;
                        }
                        else if (this.TabType == TabType.WebSuccessLoaded)
                        {
                            //刷新的，不插入浏览记录
                            if (!tabView.IsUserNavBrowsed)
                            {
                                // A navigation not started by the user, with no previous address
                                // or the same address, counts as a refresh and is skipped.
                                if (string.IsNullOrWhiteSpace(OldWebAddress) || OldWebAddress == tabView.tabNav.Address)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                // User navigation is consumed here, so the next load without a new
                                // user navigation is checked against OldWebAddress again.
                                tabView.IsUserNavBrowsed = false;
                            }
                        }

                        var title = tabView.Title;
                        if (string.IsNullOrWhiteSpace(title))
                        {
                            return;
                        }
                        var address = tabView.tabNav.Address;
                        string imageUrl = "";
                        var addressHost = GetAddressHost(address);
                        // fullName only feeds imageUrl when an icon URL is given; otherwise
                        // imageUrl stays empty.
                        string fullName = Path.Combine(BrowserData.UserDataBaseDir, "WebIcons");
                        if (!string.IsNullOrWhiteSpace(iconUrl))
                        {
                            fullName = TabNavButtonsModel.GetWebIcon(iconUrl);
                            imageUrl = fullName;
                        }

                        // The try/catch around this method covers only the synchronous part; the
                        // work in this task runs on a pool thread after the method has returned.
                        Task.Run(() =>
                        {
                            //末尾写入数据的操作
                            DateTime dtime = DateTime.Now;
                            var browseHistory = new BrowseHistoryModel();
                            // Formats a 12-hour clock string, e.g. 15:07 gives 15-12 = 3, padded
                            // to "03:07 PM", while 09:05 gives "09:05 AM".
                            if (dtime.Hour <= 12)
                            {
                                browseHistory.shortTime = dtime.Hour.ToString().PadLeft(2, '0') + ":"
                                    + dtime.Minute.ToString().PadLeft(2, '0') + " AM";
                            }
                            else
                            {
                                browseHistory.shortTime = (dtime.Hour - 12).ToString().PadLeft(2, '0') + ":"
                                    + dtime.Minute.ToString().PadLeft(2, '0') + " PM";
                            }

                            browseHistory.addressHost = addressHost;
                            browseHistory.title = title;
                            browseHistory.address = address;
                            browseHistory.imageUrl = imageUrl;
                            browseHistory.time = dtime.ToString("yyyy-MM-dd HH:mm:ss");
                            browseHistory.timeStamp = GetDateTimeToTimestamp(dtime);
                            // Stores the day as an eight-digit integer in yyyyMMdd order, which
                            // sorts in date order.
                            browseHistory.dateTime = int.Parse(dtime.ToString("yyyyMMdd"));

                            var browseHistoryModel = BrowserDbBusiness.GetBrowseHistoryRecordLately();

                            // Compares with the newest stored row only, so the same address is not
                            // written twice in a row but can reappear after another page.
                            if (browseHistoryModel == null || browseHistoryModel.address != address)
                            {
                                BrowserDbBusiness.InsertRecordToBrowseHistory(browseHistory);
                            }
                            // Updating state after the write means the next favicon event for this
                            // tab is judged as a reload or a new address.
                            TabType = TabType.WebSuccessLoaded;
                            OldWebAddress = address;
                        });


                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Host part of an address for grouping history rows; empty for blank input.
        /// </summary>
        private string GetAddressHost(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return "";
            }
            try
            {
                return new Uri(address).Host;
            }
            catch (Exception)
            {
                // Fallback for strings Uri cannot parse: the text before the first slash, e.g.
                // "abc/def" gives "abc", or the whole string if there is no slash.
                int slashIndex = address.IndexOf("/");
                if (slashIndex < 0)
                {
                    return address;
                }
                return address.Substring(0, slashIndex);
            }
        }

        public void SetLoading(bool isloading)
        {
            // Marshalled through the Dispatcher so callers on browser threads can toggle the
            // favicon and spinner, which are mutually exclusive.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isloading)
                {
                    FavIcon.Visibility = Visibility.Collapsed;
                    urlloading.Visibility = Visibility.Visible;
                }
                else
                {
                    FavIcon.Visibility = Visibility.Visible;
                    urlloading.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// 设置图标
        /// </summary>
        /// <param name="icon"></param>
        public void SetIcon(ImageSource icon, string iconUrl)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // All three branches hide the spinner, show the favicon and try to record history;
                // only a non-empty icon URL is stored in FavIconUrl.
                if (!StringEx.IsEmpty(iconUrl))
                {
                    FavIcon.Visibility = Visibility.Visible;
                    FavIcon.Source = icon;
                    FavIconUrl = iconUrl;
                    CurrentFavIconUrl = iconUrl;
                    urlloading.Visibility = Visibility.Collapsed;
                    InsertBrowesRecord(iconUrl);
                }
                else
                {
                    if (icon != null)
                    {
                        FavIcon.Visibility = Visibility.Visible;
                        FavIcon.Source = icon;
                        urlloading.Visibility = Visibility.Collapsed;
                        InsertBrowesRecord(iconUrl);
                    }
                    else
                    {
                        FavIcon.Visibility = Visibility.Collapsed;
                        // No icon and no URL: falls back to the bundled default image and clears
                        // CurrentFavIconUrl.
                        FavIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Browser.TaxBrowser;component/Resources/browser-o.png"));
                        FavIcon.Visibility = Visibility.Visible;
                        urlloading.Visibility = Visibility.Collapsed;
                        CurrentFavIconUrl = "";
                        InsertBrowesRecord(iconUrl);
                    }
                }
            }));
        }

        /// <summary>
        /// 根据地址来选择业务登录跳转
        /// </summary>
        private void ChangeTabYwtLoginCheck()
        {
            // Acts only when ShowUIType is "1", and reads the window's selected tab rather than
            // this one, since it runs after a selection change.
            if (BrowserData.AppSettings.ShowUIType == "1")//业务通模式
            {
                try
                {
                    var tabView = BrowserData.ActiveMainWindow.GetSelectedTabView();//判断网址是否满足条件
                    if (tabView == null) return;
                    YwtLoginCheckAction?.Invoke(tabView.tabNav.Address);//触发网址后面的登录功能
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        #region 标签栏的事件

        /// <summary>
        /// 中键点击关闭标签的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseTab_Click(object sender, MouseButtonEventArgs e)
        {
            // Same action as the "close current" menu item, but without the forced garbage
            // collection.
            CloseTab(CloseTabType.CloseCurrentTab);
        }

        #endregion

        #region 标签栏的右键菜单事件

        /// <summary>
        /// Yields the object itself first, then each visual parent up to the root. Being an
        /// iterator, the null check only runs when enumeration starts.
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
        /// 鼠标进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // The selected tab keeps its own colors and z-order; hover styling applies only to
            // unselected tabs.
            if (!IsSelected)
            {
                shapePath.Fill = this.FindResource("TabHoverColor") as SolidColorBrush;
                try
                {
                    var dragablzItemsControl = VisualTreeAncestory(this).OfType<DragablzItemsControl>().FirstOrDefault();
                    var DragablzItem = VisualTreeAncestory(this).OfType<DragablzItem>().FirstOrDefault();
                    if (dragablzItemsControl != null && DragablzItem != null && dragablzItemsControl.Items.Count > 1)
                    {
                        // Each tab's slot is estimated from its X offset divided by width minus
                        // 16, treating neighbours as overlapping by 16 pixels; e.g. X = 152 and
                        // ActualWidth = 92 give 152 / 76 = slot 2.
                        var itemsList = dragablzItemsControl.Items.Cast<HeaderedItemViewModel>().ToList()
                        .Select(a => ((TabControl)a.Header).Parent).Cast<DragablzItem>().ToList()
                        .Select(a => new { zItem = a, index = (int)((a.X < 0 ? -a.X : a.X) / (a.ActualWidth - 16)) }).ToList();

                        var currentItem = itemsList.FirstOrDefault(a => a.zItem.Equals(DragablzItem));
                        // Saved before any change so MouseLeave can put the item back.
                        oldZIndex = Panel.GetZIndex(DragablzItem);
                        if (currentItem != null)
                        {
                            int preIndx = currentItem.index - 1;
                            var proItem = itemsList.FirstOrDefault(a => a.index == preIndx)?.zItem;
                            if (proItem != null && proItem.IsSelected == false)
                            {
                                // Raises the hovered tab above an unselected left neighbour so its
                                // overlapping edge is drawn on top.
                                Panel.SetZIndex(DragablzItem, int.MaxValue);

                            }
                            int nexIndx = currentItem.index + 1;
                            var nexItem = itemsList.FirstOrDefault(a => a.index == nexIndx)?.zItem;
                            if (nexItem != null && nexItem.IsSelected == true)
                            {
                                // Runs after the left-neighbour check and overrides it: when the
                                // right neighbour is selected, the hovered tab goes just below
                                // int.MaxValue.
                                Panel.SetZIndex(DragablzItem, int.MaxValue - 1);
                            }
                        }
                    }
                }
                catch
                {
                }

                // Hiding the divider while hovering avoids a separator line across the highlighted
                // shape.
                splitborder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsSelected)
            {
                shapePath.Fill = this.FindResource("TabUnSelectedColor") as SolidColorBrush;
                var zItem = VisualTreeAncestory(this).OfType<DragablzItem>().FirstOrDefault();
                if (zItem != null)
                {
                    var zIndex = System.Windows.Controls.Panel.GetZIndex(zItem);
                    // Restores only when something was saved and the index was changed; 0 is
                    // treated as nothing saved.
                    if (oldZIndex != 0 && oldZIndex != zIndex)
                    {
                        System.Windows.Controls.Panel.SetZIndex(zItem, oldZIndex);
                    }
                }
                splitborder.Visibility = Visibility.Visible;
            }
        }

        private void MainBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                // Invokes the private event directly; the arguments are unused by CloseTab_Click.
                TabCloseEventHandler(null, null);
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Fires UpdateTabTitle only on the transition from zero or unmeasured width to a
            // positive width, not on every resize.
            if (e.PreviousSize.IsEmpty || e.PreviousSize.Width == 0.0)
            {
                if (e.NewSize.Width > 0)
                    this.UpdateTabTitle?.Invoke(this);
            }
        }

        /// <summary>
        /// 关闭当前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseCurrent_Click(object sender, RoutedEventArgs e)
        {
            CloseTab(CloseTabType.CloseCurrentTab);
            // A full collection is forced after each menu close so memory released by the closed
            // tabs can be reclaimed.
            System.GC.Collect();
        }

        /// <summary>
        /// 关闭其他
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseOther_Click(object sender, RoutedEventArgs e)
        {
            this.CloseTab(CloseTabType.CloseOtherTab);
            System.GC.Collect();
        }

        /// <summary>
        /// 向左关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseLeft_Click(object sender, RoutedEventArgs e)
        {
            this.CloseTab(CloseTabType.CloseLeftTab);
            System.GC.Collect();
        }

        /// <summary>
        /// 向右关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseRight_Click(object sender, RoutedEventArgs e)
        {
            this.CloseTab(CloseTabType.CloseRightTab);
            System.GC.Collect();
        }

        /// <summary>
        /// 加入收藏夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddFavorites_Click(object sender, RoutedEventArgs e)
        {
            this.AddFavorites?.Invoke(this);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshHandler?.Invoke(this);
        }

        /// <summary>
        /// 关闭标签
        /// </summary>
        private void CloseTab(CloseTabType tabType)
        {
            // The third argument is always null from this control; the host interprets the close
            // type relative to this tab.
            CloseTabs?.Invoke(tabType, this, null);
        }

        /// <summary>
        /// 设置选中标签改变
        /// </summary>
        public void ChangeTabs(Brush shapeFill, bool splitShow)
        {
            // splitShow true means this tab is not selected: unselected title color and visible
            // divider. ChangeTabsHandler therefore receives !splitShow as "is selected".
            shapePath.Fill = shapeFill;
            label_TabTitle.Foreground = splitShow
                ? (this.FindResource("TabTitleUnSelectedColor") as SolidColorBrush)
                : (this.FindResource("TabTitleSelectedColor") as SolidColorBrush);
            splitborder.Visibility = splitShow ? Visibility.Visible : Visibility.Hidden;

            //设置浏览器tab的favicon
            if (FunctionTabDictionary.ContainsKey(label_TabTitle.Content.ToString()))
            {
                //此处需要区分白色和蓝色
                string color = splitShow ? "white" : "blue";
                var FavIconPath = @"pack://application:,,,/Browser.TaxBrowser;component/Resources/" + FunctionTabDictionary[label_TabTitle.Content.ToString()] + "_" + color + ".png";
                FavIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(FavIconPath));
            }
            //重置控件位置
            if (this.Width < 94)
            {
                // Compact layout below 94 pixels. E.g. Width 60 and selected: close margin
                // (60-16)/2 = 22, content column 0 and close column star, so only the close button
                // shows.
                double closeBtnMargin = splitShow ? 18 : ((this.Width - 16) / 2);
                OptionViewsStackPanel.Margin = new Thickness(0, 0, closeBtnMargin, 0);
                // Unselected narrow tabs scale the side margin, e.g. 23*60/94 ≈ 14.7 pixels on
                // each side of the title.
                Thickness contentMargin = splitShow ? new Thickness(23 * this.Width / 94, 10, 23 * this.Width / 94, 8) : new Thickness(23, 10, 0, 8);
                contentGrid.Margin = contentMargin;
                if (splitShow)
                {
                    contentCol.Width = new GridLength(1, GridUnitType.Star);
                    closeBtnCol.Width = new GridLength(0, GridUnitType.Pixel);
                }
                else
                {
                    contentCol.Width = new GridLength(0, GridUnitType.Pixel);
                    closeBtnCol.Width = new GridLength(1, GridUnitType.Star);
                }
            }

            ChangeTabsHandler?.Invoke(!splitShow, this);
            //tb切换标签时的页面检查
            ChangeTabYwtLoginCheck();
        }

        /// <summary>
        /// Lets the host apply layout values directly, bypassing the width-based rules in
        /// ChangeTabs.
        /// </summary>
        public void SetTabControls(Thickness closeMargin, Thickness contentMargin, GridLength contentWidth, GridLength closeWidth)
        {
            OptionViewsStackPanel.Margin = closeMargin;
            contentGrid.Margin = contentMargin;
            contentCol.Width = contentWidth;
            closeBtnCol.Width = closeWidth;
        }
        #endregion

        private void CloseGrid_Click(object sender, RoutedEventArgs e)
        {
            // Returns early while tub reports a drag, so releasing a dragged tab over the close
            // button does not close it.
            if (tub.IsDragging)
            {
                return;
            }
            CloseTab(CloseTabType.CloseCurrentTab);
        }

        private void ChangeIEBrowser_Click(object sender, RoutedEventArgs e)
        {
            // Passes the clicked menu item as sender, letting the host read which item raised the
            // switch.
            this.ChangeIEBrowser?.Invoke(sender, this);
        }
    }
}
