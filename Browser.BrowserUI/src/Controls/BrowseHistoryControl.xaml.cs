/*
 * Shows browsing history in a tab. Rows load page by page from BrowserDbBusiness for a chosen time
 * range, with an optional title search, and sit under one header row per date. Checking a range
 * radio button starts a fresh load, and scrolling to the bottom of scrollViewer fetches the next
 * page. Both loaders query on a worker thread, group rows by dateTime and merge them into the
 * bound BrowseHistorys collection. The template's "allChb" header checkbox tracks the rows'
 * isSelected flags through IsChecked and a Tag of "" or "partSelected", while deletes update both
 * the list and the database.
 */
using Browser.BrowserCore;
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Tabs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// BrowseHistoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class BrowseHistoryControl : TabContent
    {
        /// <summary>
        /// Number of rows that fit in the main window's height. The loaders set it, and the delete
        /// paths compare the remaining row count with it to decide whether to reload from page 1.
        /// </summary>
        private int MaxdisplayCount { get; set; }
        /// <summary>
        /// Row count of the last non-empty page a loader fetched. It is written inside the worker
        /// task, and while it is still zero each load recomputes MaxdisplayCount and pageSize from
        /// the window height.
        /// </summary>
        private int currentDisplayCount;
        /// <summary>
        /// Time range taken from the checked radio button's Tag. Scroll paging, searches, deletes
        /// and RefreshPage all reuse it.
        /// </summary>
        private BrowserDbBusiness.SelectedTimeType selectedTimeType { get; set; }
        /// <summary>
        /// Pixels taken by the fixed parts of the page. With itemUsedHeight (pixels per row), an
        /// 800-pixel window gives ceil((800 - 155) / 42) = ceil(15.36) = 16 rows.
        /// </summary>
        double fixdUsedHeight = 155;
        double itemUsedHeight = 42;

        /// <summary>
        /// 1-based page of the unfiltered query. Page 1 replaces the list and higher pages append
        /// to it; every fresh load resets it to 1.
        /// </summary>
        private int currentPage = 1;
        /// <summary>
        /// Rows per query. It starts at 50 and only ever grows, to MaxdisplayCount when that is
        /// larger, so the first page can fill the window and leave room to scroll for more.
        /// </summary>
        private int pageSize = 50;

        /// <summary>
        /// 1-based page of the title search, kept apart from currentPage so the two query modes
        /// page independently.
        /// </summary>
        private int searchCurrentPage = 1;

        /// <summary>
        /// Search text last acted on. The search handlers skip work when the box still holds this
        /// text. RadioButton_Checked overwrites it with a marker string so that the next search is
        /// not skipped.
        /// </summary>
        string oldString = "";

        /// <summary>
        /// Width seen by the last SizeChanged that was handled, so changes in height alone are
        /// ignored.
        /// </summary>
        private double _scrollViewerOldWidth;

        /// <summary>
        /// Top-level items are date header models (isHeader true). Their Childrens collections hold
        /// the actual history rows, which carry the ids and isSelected flags.
        /// </summary>
        ObservableCollection<BrowseHistoryModel> BrowseHistorys { get; set; } = new ObservableCollection<BrowseHistoryModel>();

        public BrowseHistoryControl()
        {
            InitializeComponent();
            // The first load waits for Loaded, where todayRb is checked and the Today range is
            // fetched.
            this.Loaded += BrowseHistoryControl_Loaded;
            historyListBox.ItemsSource = BrowseHistorys;
            DataContext = BrowseHistorys;

        }

        /// <summary>
        /// Reloads the current range by unchecking and rechecking its radio button. Setting
        /// IsChecked to true when it is already true raises no Checked event, so the false step is
        /// what makes RadioButton_Checked run again and reset paging and the search box. An
        /// unmatched range leaves the list as it is.
        /// </summary>
        public override void RefreshPage()
        {
            //主进程加载、修改皮肤后由此方法触发
            switch (selectedTimeType)
            {
                case BrowserDbBusiness.SelectedTimeType.AllTime:
                    allRb.IsChecked = false;
                    allRb.IsChecked = true;
                    break;
                case BrowserDbBusiness.SelectedTimeType.Today:
                    todayRb.IsChecked = false;
                    todayRb.IsChecked = true;
                    break;
                case BrowserDbBusiness.SelectedTimeType.Yesterday:
                    ystRb.IsChecked = false;
                    ystRb.IsChecked = true;
                    break;
                case BrowserDbBusiness.SelectedTimeType.LastWeek:
                    lastRb.IsChecked = false;
                    lastRb.IsChecked = true;
                    break;
                case BrowserDbBusiness.SelectedTimeType.Earlier:
                    eRb.IsChecked = false;
                    eRb.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        private void BrowseHistoryControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The same uncheck/recheck trick forces RadioButton_Checked, so each Loaded shows
            // Today's history from page 1.
            todayRb.IsChecked = false;
            todayRb.IsChecked = true;
        }

        /// <summary>
        /// Re-raises the wheel input as a new MouseWheel event whose source is the list box, so the
        /// event bubbles from the list box up to its ancestors.
        /// </summary>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };
            listBox.RaiseEvent(eventArg);
        }


        /// <summary>
        /// The press only acts when the border's DataContext is a history row model. The command
        /// runs with this control as its target, so it routes up from here to whatever handles
        /// ApplicationCommands.New.
        /// </summary>
        private void lineBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as Border).DataContext is BrowseHistoryModel model)
            {
                // Always opens the address in a new tab; the tab kind follows the DefaultBrowser
                // setting, and any value other than "Chrome" gives the Cysalia kind.
                ApplicationCommands.New.Execute(new OpenTabCommandParameters(model.address, "新建标签页", "#FFF9F9F9", (BrowserData.AppSettings.DefaultBrowser == "Chrome") ?
                                                                                                        CysaliaBrowserType.Chrome : CysaliaBrowserType.Cysalia), this);
            }
        }

        /// <summary>
        /// Same re-raise as ListBox_PreviewMouseWheel, here for historyListBox.
        /// </summary>
        private void historyListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };
            listBox.RaiseEvent(eventArg);
        }

        /// <summary>
        /// Infinite scrolling: only an exact bottom position loads the next page. For example, an
        /// extent of 2000 and a viewport of 600 trigger at an offset of 1400. The zero checks stop
        /// an empty or unmeasured viewer, where 0 == 0 - 0, from counting as the bottom.
        /// </summary>
        private void scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroll = sender as ScrollViewer;
            if (scroll.VerticalOffset == scroll.ExtentHeight - scroll.ViewportHeight && scroll.ExtentHeight != 0 && scroll.ViewportHeight != 0)
            {
                // The search box decides which query gets paged. Blank or whitespace-only text
                // means the unfiltered list.
                if (string.IsNullOrWhiteSpace(searchTxb.Text))
                {
                    currentPage++;
                    SetDisplayBrowseHistorysByTime(selectedTimeType);
                    return;
                }
                searchCurrentPage++;
                SetDisplayBrowseHistorysByTimeAndTitle(selectedTimeType, searchTxb.Text);
            }
        }

        /// <summary>
        /// Only rows already loaded are changed here. Pages fetched later pick up the checked
        /// header state inside the loaders.
        /// </summary>
        private void allChb_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb.IsChecked != null && cb.IsChecked.Value)
            {
                BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList()?.ForEach(a => { a.isSelected = true; });
            }
            else
            {
                BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList()?.ForEach(a => { a.isSelected = false; });
            }
            // Any click ends the partial-selection look, because every row now matches the header.
            cb.Tag = "";
        }


        /// <summary>
        /// The sender's Tag must hold the integer value of a SelectedTimeType, since int.Parse
        /// throws on anything else. Both page counters reset so the new range starts at page 1 in
        /// either mode.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            currentPage = 1;
            searchCurrentPage = 1;
            string selectType = (sender as RadioButton).Tag.ToString();
            selectedTimeType = (BrowserDbBusiness.SelectedTimeType)int.Parse(selectType);
            SetDisplayBrowseHistorysByTime(selectedTimeType);
            // Clearing the box raises TextChanged while oldString still holds the previous text.
            // Only a non-empty previous search makes that handler reload and reset the header.
            searchTxb.Text = "";
            oldString = "[/#@clear@#/]";
            if (historyListBox != null)
            {
                historyListBox.Visibility = Visibility.Visible;
                noSearchImage.Visibility = Visibility.Collapsed;
                searchTxb.IsEnabled = true;
                // The header checkbox lives inside the ListBox control template, so it is looked
                // up by name. FindName gives null until the template is applied, which every
                // caller checks for.
                CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
                if (parentcb != null)
                {
                    parentcb.IsChecked = false;
                    parentcb.Tag = "";
                }
            }
        }

        /// <summary>
        /// Marks the row selected, then updates the header. When every loaded row is selected, the
        /// header is fully checked only if the rows fit in one page and the view is scrolled to the
        /// top. Otherwise the method returns without marking a partial state. In any other
        /// unchecked case the Tag becomes "partSelected".
        /// </summary>
        private void detailChb_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).DataContext is BrowseHistoryModel model)
            {
                model.isSelected = true;
            }
            //查找parent
            CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;

            List<BrowseHistoryModel> modeldetailALls = BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList();

            if (parentcb != null)
            {
                if (!parentcb.IsChecked.Value && modeldetailALls.Count > 0)
                {
                    if (!modeldetailALls.Any(a => !a.isSelected))
                    {
                        // For example, with pageSize 50 and all 30 loaded rows selected at offset
                        // 0, the header is checked. With 60 rows loaded, it stays as it was.
                        if (modeldetailALls.Count <= pageSize && scrollViewer.VerticalOffset == 0)
                        {
                            parentcb.IsChecked = true;
                            parentcb.Tag = "";
                        }
                        return;
                    }
                }
            }
            if (parentcb != null)
            {
                if (!parentcb.IsChecked.Value)
                {
                    parentcb.Tag = "partSelected";
                }
            }
        }
        /// <summary>
        /// Unchecking any row always clears the header's IsChecked. Because this is not a click,
        /// the other rows keep their flags. The Tag then shows a partial state only while some
        /// loaded row is still selected.
        /// </summary>
        private void detailChb_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).DataContext is BrowseHistoryModel model)
            {
                model.isSelected = false;
            }
            List<BrowseHistoryModel> modeldetailALls = BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList();
            //查找parent
            CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
            if (parentcb != null)
            {
                parentcb.IsChecked = false;
                if (modeldetailALls.Any(a => a.isSelected))
                {
                    parentcb.Tag = "partSelected";
                    return;
                }
                parentcb.Tag = "";
            }
        }
        /// <summary>
        /// Deletes the one row behind a row button. It is removed from its date group first, then
        /// from the database by its id. A group emptied this way stays in the list until a reload.
        /// </summary>
        private void dBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.DataContext is BrowseHistoryModel m)
            {

                var parentModel = BrowseHistorys.First(a => a.Childrens.Contains(m));
                if (parentModel != null)
                {
                    parentModel.Childrens.Remove(m);
                    //Update One
                    BrowserDbBusiness.DeletedAllBrowseHistoryByIds(new List<int> { m.id });
                    scrollViewer.InvalidateScrollInfo();
                }
                // When fewer rows remain than fit the window, the current mode reloads from page 1
                // so the view fills again.
                if (BrowseHistorys == null || BrowseHistorys.Count == 0 ||
                    BrowseHistorys.SelectMany(a => a.Childrens).ToList().Count < MaxdisplayCount)
                {
                    historyListBox.Visibility = Visibility.Collapsed;
                    noSearchImage.Visibility = Visibility.Collapsed;
                    if (string.IsNullOrEmpty(searchTxb.Text))
                    {
                        currentPage = 1;
                        SetDisplayBrowseHistorysByTime(selectedTimeType);
                    }
                    else
                    {
                        //搜索也执行一个刷新
                        searchCurrentPage = 1;
                        // Disabled while the search reloads; the search loader enables and focuses
                        // it again when it finishes.
                        searchTxb.IsEnabled = false;
                        SetDisplayBrowseHistorysByTimeAndTitle(selectedTimeType, searchTxb.Text);
                    }
                }

                SetAllSelectedCheckBoxState();
            }
        }

        /// <summary>
        /// Typing does not search; only Enter or the search icon does. This handler reacts only
        /// when the box becomes blank, restoring the unfiltered list from page 1 and hiding the
        /// search tip.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (oldString == searchTxb.Text)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(searchTxb.Text))
            {
                //查找parent
                CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
                if (parentcb != null)
                {
                    parentcb.IsChecked = false;
                    parentcb.Tag = "";
                }

                currentPage = 1;
                searchCurrentPage = 1;

                searchTip.Visibility = Visibility.Collapsed;

                SetDisplayBrowseHistorysByTime(selectedTimeType);
                //显示起隐藏搜索结果提示，显示起表格内容
                historyListBox.Visibility = Visibility.Visible;
                oldString = searchTxb.Text;
            }
        }

        /// <summary>
        /// Enter resets the header checkbox even when the text has not changed. A blank entry only
        /// re-enables the box, because TextChanged already restored the unfiltered list.
        /// </summary>
        private void searchTxb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                //查找parent
                CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
                if (parentcb != null)
                {
                    parentcb.IsChecked = false;
                    parentcb.Tag = "";
                }
                if (oldString == searchTxb.Text)
                {
                    return;
                }
                searchTxb.IsEnabled = false;
                searchCurrentPage = 1;
                currentPage = 1;
                if (string.IsNullOrWhiteSpace(searchTxb.Text))
                {
                    searchTxb.IsEnabled = true;
                }
                else
                {
                    SetDisplayBrowseHistorysByTimeAndTitle(selectedTimeType, searchTxb.Text);
                }
                // Recording the text makes pressing Enter again on the same text do nothing.
                oldString = searchTxb.Text;
            }
        }


        /// <summary>
        /// Same flow as Enter in searchTxb_KeyDown, except that the header checkbox is left as it
        /// is.
        /// </summary>
        private void searchIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (oldString == searchTxb.Text)
            {
                return;
            }
            searchTxb.IsEnabled = false;
            searchCurrentPage = 1;
            currentPage = 1;
            if (string.IsNullOrWhiteSpace(searchTxb.Text))
            {
                searchTxb.IsEnabled = true;
            }
            else
            {
                SetDisplayBrowseHistorysByTimeAndTitle(selectedTimeType, searchTxb.Text);
            }
            oldString = searchTxb.Text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // DeletedRecordAsync is async void, so the click returns while the confirmation and
            // deletion continue.
            DeletedRecordAsync();
        }

        /// <summary>
        /// Loads one page of rows matching the title within timeType. The rows are grouped by date
        /// off the UI thread and merged into BrowseHistorys, and then the header checkbox and
        /// scroll position are adjusted.
        /// </summary>
        public async void SetDisplayBrowseHistorysByTimeAndTitle(BrowserDbBusiness.SelectedTimeType timeType, string title)
        {
            try
            {
                if (currentDisplayCount == 0 && BrowserData.ActiveMainWindow != null)
                {
                    //初始化有效显示记录数
                    MaxdisplayCount = (int)Math.Ceiling((BrowserData.ActiveMainWindow.ActualHeight - fixdUsedHeight) / itemUsedHeight);
                    pageSize = MaxdisplayCount > pageSize ? MaxdisplayCount : pageSize;
                }
                // Not awaited, so the count and visibility update run alongside this load. The
                // count uses the box's current text, not the title argument.
                SetQueryCountByTitleAndDateTimeTip(selectedTimeType, searchTxb.Text);
                // Only plain model objects are built in the worker task. BrowseHistorys is touched
                // after the await, when execution is back on the calling UI thread.
                var tasks = Task.Run(() =>
                {
                    var histories = BrowserDbBusiness.QueryAllBrowseHistoryByTitleAndDateTime(searchCurrentPage, pageSize, timeType, title);
                    if (histories.Count == 0)
                    {
                        return new ObservableCollection<BrowseHistoryModel>();
                    }
                    currentDisplayCount = histories.Count();
                    histories.ForEach(a => { a.isHasIcon = TabNavButtonsModel.CheckHasIcon(a.imageUrl); });
                    // GroupBy keeps groups in the order in which their first row appears in the
                    // query result.
                    var group = histories.GroupBy(a => a.dateTime);
                    ObservableCollection<BrowseHistoryModel> tempsModels = new ObservableCollection<BrowseHistoryModel>();
                    foreach (var g in group)
                    {
                        // The key's string form is read as four year digits, two month digits and
                        // two day digits. The month goes through int.Parse, which drops a leading
                        // zero; the day keeps its zero.
                        var temp = g.Key.ToString();
                        BrowseHistoryModel model = new BrowseHistoryModel()
                        {
                            dateTime = g.Key,
                            title = string.Format("{0}年{1}月{2}日", temp.Substring(0, 4), int.Parse(temp.Substring(4, 2)), temp.Substring(6, 2)),
                            isHeader = true
                        };
                        model.Childrens = new ObservableCollection<BrowseHistoryModel>(g);
                        tempsModels.Add(model);
                    }
                    return tempsModels;
                });
                var tempModels = await tasks;
                if (BrowseHistorys == null)
                {
                    BrowseHistorys = new ObservableCollection<BrowseHistoryModel>();
                    historyListBox.ItemsSource = BrowseHistorys;
                }
                // A first page replaces the list, while later pages are merged onto the end.
                if (searchCurrentPage == 1)
                {
                    BrowseHistorys.Clear();
                }
                // Only the current last header is compared. If the first new group has the same
                // dateTime, its rows join that header, so a day split across two pages shows under
                // one header.
                foreach (var item in tempModels)
                {
                    if (BrowseHistorys.Count > 0)
                    {
                        var tempParentModel = BrowseHistorys.Last();
                        if (tempParentModel != null && tempParentModel.dateTime == item.dateTime)
                        {
                            foreach (var itemChild in item.Childrens)
                            {
                                tempParentModel.Childrens.Add(itemChild);
                            }
                            continue;
                        }
                    }
                    BrowseHistorys.Add(item);
                }
                // With the header checked, newly appended rows become selected too. With it
                // unchecked, the header is checked once every loaded row is already selected.
                CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
                if (parentcb != null)
                {
                    if (parentcb.IsChecked.HasValue && parentcb.IsChecked.Value)
                    {
                        var modeldetailALls = BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList();
                        if (modeldetailALls != null && modeldetailALls.Count > 0)
                        {
                            modeldetailALls.ForEach(a =>
                            {
                                a.isSelected = true;
                            });
                        }
                    }
                    else
                    {
                        var modeldetailALls = BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList();
                        if (modeldetailALls != null && modeldetailALls.Count > 0)
                        {
                            if (!modeldetailALls.Any(a => !a.isSelected))
                            {
                                parentcb.IsChecked = true;
                                parentcb.Tag = "";
                            }
                        }
                    }
                }
                // After an append, the scroll info is refreshed for the new extent. A first page
                // scrolls back to the top, and an empty later page leaves the position alone.
                if (tempModels.Count > 0 && searchCurrentPage > 1)
                {
                    scrollViewer.InvalidateScrollInfo();
                }
                else if (searchCurrentPage == 1)
                {
                    scrollViewer.ScrollToVerticalOffset(0);
                }
                // Re-enables the box that the search callers disabled before starting this load.
                searchTxb.IsEnabled = true;
                searchTxb.Focus();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counts every match in the database on a worker thread and writes it into searchTip. A
        /// count of zero swaps the list for noSearchImage, and any other count shows the list.
        /// </summary>
        public async void SetQueryCountByTitleAndDateTimeTip(BrowserDbBusiness.SelectedTimeType timeType, string title)
        {
            var counttask = Task.Run(() =>
            {
                return BrowserDbBusiness.GetAllQueryCountByTitleAndDateTime(timeType, title);
            });
            int tempCount = await counttask;
            searchTip.Text = string.Format("符合“{0}”有 {1} 个结果", title, tempCount);
            searchTip.Margin = new Thickness(0);
            searchTip.Visibility = Visibility.Visible;

            if (tempCount == 0)
            {
                historyListBox.Visibility = Visibility.Collapsed;
                noSearchImage.Visibility = Visibility.Visible;
            }
            else
            {
                //显示起隐藏搜索结果提示，显示起表格内容
                historyListBox.Visibility = Visibility.Visible;
                noSearchImage.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Unfiltered counterpart of the search loader, paged by currentPage. It also chooses
        /// between the list and noSearchImage from the rows now loaded, and ends by writing the
        /// range tip.
        /// </summary>
        public async void SetDisplayBrowseHistorysByTime(BrowserDbBusiness.SelectedTimeType timeType)
        {
            try
            {
                // Same window-based sizing as the search loader, so whichever load runs first
                // decides pageSize.
                if (currentDisplayCount == 0 && BrowserData.ActiveMainWindow != null)
                {
                    //初始化有效显示记录数
                    MaxdisplayCount = (int)Math.Ceiling((BrowserData.ActiveMainWindow.ActualHeight - fixdUsedHeight) / itemUsedHeight);
                    pageSize = MaxdisplayCount > pageSize ? MaxdisplayCount : pageSize;
                }

                var items = Task.Run(() =>
                {
                    var histories = BrowserDbBusiness.QueryAllBrowseHistoryByPageAndDateTime(currentPage, pageSize, timeType);
                    if (histories.Count == 0)
                    {
                        //没有
                        return new ObservableCollection<BrowseHistoryModel>();
                    }
                    //有
                    currentDisplayCount = histories.Count();
                    histories.ForEach(a => { a.isHasIcon = TabNavButtonsModel.CheckHasIcon(a.imageUrl); });
                    var group = histories.GroupBy(a => a.dateTime);
                    ObservableCollection<BrowseHistoryModel> tempsModels = new ObservableCollection<BrowseHistoryModel>();
                    foreach (var item in group)
                    {
                        var temp = item.Key.ToString();
                        BrowseHistoryModel model = new BrowseHistoryModel()
                        {
                            dateTime = item.Key,
                            title = string.Format("{0}年{1}月{2}日", temp.Substring(0, 4), int.Parse(temp.Substring(4, 2)), temp.Substring(6, 2)),
                            isHeader = true
                        };
                        model.Childrens = new ObservableCollection<BrowseHistoryModel>(item);
                        tempsModels.Add(model);
                    }
                    return tempsModels;
                });
                var tempModels = await items;
                if (BrowseHistorys == null)
                {
                    BrowseHistorys = new ObservableCollection<BrowseHistoryModel>();
                    historyListBox.ItemsSource = BrowseHistorys;
                }
                if (currentPage == 1)
                {
                    BrowseHistorys.Clear();
                }
                foreach (var item in tempModels)
                {
                    if (BrowseHistorys.Count > 0)
                    {
                        var tempParentModel = BrowseHistorys.Last();
                        if (tempParentModel != null && tempParentModel.dateTime == item.dateTime)
                        {
                            foreach (var itemChild in item.Childrens)
                            {
                                tempParentModel.Childrens.Add(itemChild);
                            }
                            continue;
                        }
                    }
                    BrowseHistorys.Add(item);
                }
                CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
                if (parentcb != null)
                {
                    if (parentcb.IsChecked.HasValue && parentcb.IsChecked.Value)
                    {
                        var modeldetailALls = BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList();
                        if (modeldetailALls != null && modeldetailALls.Count > 0)
                        {
                            modeldetailALls.ForEach(a =>
                            {
                                a.isSelected = true;
                            });
                        }
                    }
                    else
                    {
                        var modeldetailALls = BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList();
                        if (modeldetailALls != null && modeldetailALls.Count > 0)
                        {
                            if (!modeldetailALls.Any(a => !a.isSelected))
                            {
                                parentcb.IsChecked = true;
                                parentcb.Tag = "";
                            }
                        }
                    }
                }
                if (tempModels.Count > 0 && currentPage > 1)
                {
                    scrollViewer.InvalidateScrollInfo();
                }
                else if (currentPage == 1)
                {
                    scrollViewer.ScrollToVerticalOffset(0);
                }
                // Visibility depends on rows actually loaded: headers with no rows still count as
                // empty.
                if (BrowseHistorys == null || BrowseHistorys.Count == 0 || BrowseHistorys.SelectMany(a => a.Childrens).ToList().Count == 0)
                {
                    historyListBox.Visibility = Visibility.Collapsed;
                    noSearchImage.Visibility = Visibility.Visible;
                }
                else
                {
                    //显示起隐藏搜索结果提示，显示起表格内容
                    historyListBox.Visibility = Visibility.Visible;
                    noSearchImage.Visibility = Visibility.Collapsed;
                }
                SetTipTitle(selectedTimeType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the range name into searchTip in quotes. An unmatched value leaves empty quotes.
        /// The -6 left margin differs from the zero margin used by the search tip.
        /// </summary>
        private void SetTipTitle(BrowserDbBusiness.SelectedTimeType selectedTimeType)
        {
            string tip = "";
            searchTip.Margin = new Thickness(-6, 0, 0, 0);
            switch (selectedTimeType)
            {
                case BrowserDbBusiness.SelectedTimeType.AllTime:
                    tip = "全部";
                    break;
                case BrowserDbBusiness.SelectedTimeType.Today:
                    tip = "今日";
                    break;
                case BrowserDbBusiness.SelectedTimeType.Yesterday:
                    tip = "昨日";
                    break;
                case BrowserDbBusiness.SelectedTimeType.LastWeek:
                    tip = "上周";
                    break;
                case BrowserDbBusiness.SelectedTimeType.Earlier:
                    tip = "更早";
                    break;
                default:
                    break;
            }
            searchTip.Text = "“" + tip + "”的结果";
            searchTip.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Milliseconds from the Unix epoch to datetime, then minus a fixed constant. No time-zone
        /// conversion is made, because both DateTime values are subtracted as given.
        /// </summary>
        public static long GetDateTimeToTimestamp(DateTime datetime)
        {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (long)((datetime - startTime).TotalMilliseconds) - 1657790903465;
        }

        /// <summary>
        /// Deletes the selected loaded rows after a confirmation dialog. It returns quietly when
        /// nothing is selected. If the header is checked, the whole list is dropped; otherwise only
        /// the selected rows and any date groups they empty are removed. The database delete runs
        /// on a worker thread, and then the list reloads if too few rows remain.
        /// </summary>
        public async void DeletedRecordAsync()
        {
            List<int> ids;
            bool isALL;
            try
            {
                ids = new List<int>();
                isALL = false;
                if (BrowseHistorys != null && BrowseHistorys.Count > 0)
                {
                    //查找parent
                    CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
                    if (parentcb != null)
                    {
                        var detail = BrowseHistorys.Where(a => a.Childrens != null).ToList();
                        if (detail == null || detail.Count == 0)
                        {
                            return;
                        }
                        var infoFS = detail.SelectMany(a => a.Childrens).Where(a => a.isSelected).ToList();
                        if (infoFS == null || infoFS.Count == 0)
                        {
                            return;
                        }
                        ids = infoFS.Select(a => a.id).ToList();


                        bool isNeedDeleted = false;
                        CustomNoticeControl customNoticeControl = new CustomNoticeControl("确定要清除勾选的浏览记录吗?",
                        "清除确认", new string[] { "取消", "清除" }, OptionType.WARNING_MESSAGE, true);
                        // Deletion goes ahead only if this handler has run by the time
                        // ShowMaskDialog returns, because isNeedDeleted is read right after that
                        // call.
                        customNoticeControl.ClickEventHandler += (s, e) =>
                        {
                            isNeedDeleted = true;
                            MaskHelper.CloseMask();
                        };
                        MaskHelper.ShowMaskDialog(customNoticeControl, maskOpactity: 0.5);
                        if (isNeedDeleted)
                        {
                            // With the header box checked every loaded row goes; when no search
                            // is active, isALL tells DeletedRecord to clear the whole time range,
                            // not just the listed ids.
                            if (parentcb.IsChecked.HasValue && parentcb.IsChecked.Value)
                            {
                                {
                                    BrowseHistorys.Clear();
                                    //隐藏数据
                                    historyListBox.Visibility = Visibility.Collapsed;
                                    noSearchImage.Visibility = Visibility.Collapsed;
                                    isALL = string.IsNullOrWhiteSpace(searchTxb.Text);
                                }
                            }
                            else
                            {
                                // Walks both levels backwards over ToArray snapshots, so removing
                                // items does not shift the indexes still to visit. A group with no
                                // rows left is removed from the list.
                                int historyCount = BrowseHistorys.Count;
                                var parentModes = BrowseHistorys.ToArray();
                                for (int i = historyCount - 1; i >= 0; i--)
                                {
                                    var detailModes = parentModes[i].Childrens.ToArray();
                                    for (int j = parentModes[i].Childrens.Count - 1; j >= 0; j--)
                                    {
                                        if (detailModes[j].isSelected)
                                        {
                                            parentModes[i].Childrens.Remove(detailModes[j]);
                                        }
                                    }
                                    if (parentModes[i].Childrens.Count == 0)
                                    {
                                        BrowseHistorys.Remove(parentModes[i]);
                                    }
                                }
                            }
                            // Resetting the header here does not fire its Click, so the row flags
                            // are not touched again.
                            parentcb.IsChecked = false;

                            //判断是否需要刷新下一页数据
                            var needsReload = BrowseHistorys == null || BrowseHistorys.Count == 0 || BrowseHistorys.SelectMany(a => a.Childrens).ToList().Count < MaxdisplayCount;
                            //执行数据库操作
                            await Task.Run(() =>
                            {
                                // ids and isALL were fixed before the await. needsReload was also
                                // computed beforehand from the list as it stood after the
                                // removals.
                                BrowserDbBusiness.DeletedRecord(selectedTimeType, ids, isALL);
                            });

                            //刷新数据
                            if (needsReload)
                            {
                                if (string.IsNullOrEmpty(searchTxb.Text))
                                {
                                    currentPage = 1;
                                    SetDisplayBrowseHistorysByTime(selectedTimeType);
                                }
                                else
                                {
                                    //搜索也执行一个刷新
                                    searchCurrentPage = 1;
                                    searchTxb.IsEnabled = false;
                                    SetDisplayBrowseHistorysByTimeAndTitle(selectedTimeType, searchTxb.Text);
                                }
                            }
                            SetAllSelectedCheckBoxState();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recomputes only the header's Tag and never changes IsChecked: a checked header has no
        /// partial mark, and an unchecked one is marked partial while any loaded row is selected.
        /// </summary>
        public void SetAllSelectedCheckBoxState()
        {
            try
            {
                CheckBox parentcb = historyListBox.Template.FindName("allChb", historyListBox) as CheckBox;
                if (parentcb != null)
                {
                    if (parentcb.IsChecked.HasValue && parentcb.IsChecked.Value)
                    {
                        parentcb.Tag = "";
                    }
                    else
                    {
                        //查找是否存在有选择数据
                        List<BrowseHistoryModel> modeldetailALls = BrowseHistorys?.SelectMany(a => a.Childrens)?.ToList();
                        if (modeldetailALls != null && modeldetailALls.Count > 0)
                        {
                            if (modeldetailALls.Any(a => a.isSelected))
                            {
                                parentcb.Tag = "partSelected";
                                return;
                            }
                        }
                        parentcb.Tag = "";
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lays out widths from the viewer's width, with 244 pixels held back. For example, a width
        /// of 1000 gives a content grid of 756 and a row width of 732 (756 - 24). A width of 1400
        /// gives 1156, and the row width is capped at 1000.
        /// </summary>
        private void scrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var temp = scrollViewer.ActualWidth;
            if (_scrollViewerOldWidth != temp)
            {
                _scrollViewerOldWidth = temp;
                if (temp > 244)
                {
                    contentGrid.Width = temp - 244;
                    BrowseHistory.browseHistorypPropertyModel.Width = contentGrid.Width > 1000 ? 1000 : contentGrid.Width - 24;
                    searchGrid.Width = BrowseHistory.browseHistorypPropertyModel.Width;
                }
                else
                {
                    // At or below 244 pixels, every dependent width collapses to zero.
                    contentGrid.Width = 0;
                    BrowseHistory.browseHistorypPropertyModel.Width = 0;
                    searchGrid.Width = BrowseHistory.browseHistorypPropertyModel.Width;
                }
            }
        }
    }
}
