/*
 * Builds a navigation bar with back, forward, stop and refresh buttons, an address box with a
 * history suggestion list, a bookmark star and a Chrome/IE switch button. Most user actions are
 * passed out as events such as BackHandler, NavigateHandler and ChangeBrowserHandler, which the
 * owning tab subscribes to. Setters such as SetAddress, SetLoading, SetBackBtn and SetForwardBtn
 * post their UI changes through the dispatcher, so they can be called from threads other than the
 * UI thread. Each change to the address text rebuilds the suggestions from
 * BrowserData.HistoryUrls. It also asks CheckCollectionHandler whether the text is a favorite,
 * setting the bookmark button Tag to "sc" or "nsc".
 */
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Helpers;
using Browser.BrowserCore;
using Browser.Utils;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;

namespace Browser.BrowserUI.Tabs
{
    /// <summary>
    /// TabNav.xaml 的交互逻辑
    /// </summary>
    public partial class TabNav : UserControl
    {
        public event Action BackHandler;
        public event Action ForwardHandler;
        public event Action StopHandler;
        public event Action RefreshHandler;
        public event Action<string> NavigateHandler;
        public event Action<CustomDropDownControl> BookmarkHandler;
        /// <summary>
        /// Asked with the current address text on every text change; a missing subscriber counts as
        /// false, which sets the star to "nsc".
        /// </summary>
        public event Func<string, bool> CheckCollectionHandler;

        /// <summary>
        /// The switch button calls this with (false, null). A nonzero Item2 is treated as a failure
        /// code, and Item1 is the engine reported on success.
        /// </summary>
        public event Func<bool, string, Tuple<CysaliaBrowserType, int>> ChangeBrowserHandler;
        public event Action<TabNav, int> ChangeBrowserFailedHandler;
        public event Action<TabNav, CysaliaBrowserType> ChangeBrowserSuccessedHandler;

        public TabNav()
        {
            InitializeComponent();
            // The engine switch button is enabled only when the Show2Browser setting is exactly
            // "1".
            CBrowserButton.IsEnabled = BrowserData.AppSettings.Show2Browser == "1";
            BlackButtons();
        }

        /// <summary>
        /// Decodes percent-encoding as UTF-8 (e.g. "a%20b" becomes "a b"). Address is updated at
        /// once under addrLock, while the text box is updated later on the UI thread.
        /// </summary>
        public void SetAddress(string adress)
        {
            lock (addrLock)
            {
                adress = StringUtil.UrlDecode(adress, System.Text.Encoding.UTF8);
                Address = adress;
                // Because the update is queued, the text box can briefly lag behind Address.
                // Setting Text fires textBox_TextChanged, which rebuilds the suggestions and
                // rechecks the bookmark state.
                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    AddressTextBox.Text = adress;
                });
            }
        }
        public void SetFocus()
        {
            AddressTextBox.Focus();
        }
        public void SetForwardBtn(bool isEnabled)
        {
            // Queued at Background priority, so the enable state changes after pending input and
            // rendering work.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate
            {
                Forward.IsEnabled = isEnabled;
            });
        }
        public void SetBackBtn(bool isEnabled)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate
            {
                Back.IsEnabled = isEnabled;
            });
        }

        /// <summary>
        /// On hover, shows a 28×28 light-grey ripple; the catch ignores senders that are not
        /// IconButtons with a ripple.
        /// </summary>
        private void NaviBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                IconButton btn = sender as IconButton;
                btn.Ripple.Opacity = 1;
                btn.Ripple.Fill = new SolidColorBrush(Color.FromRgb(0xF5, 0xF5, 0xF5));
                btn.Ripple.Width = 28;
                btn.Ripple.Height = 28;
            }
            catch
            {

            }
        }

        private void NaviBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            IconButton btn = sender as IconButton;
            btn.Ripple.Opacity = 0;
            btn.Ripple.Fill = new SolidColorBrush(Color.FromRgb(0x00, 0x00, 0x00));
        }

        /// <summary>
        /// Shows only one of Stop and Refresh at a time, applied through the dispatcher: Stop while
        /// loading, Refresh otherwise.
        /// </summary>
        public void SetLoading(bool isLoading)
        {
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                if (isLoading)
                {
                    StopButton.Visibility = Visibility.Visible;
                    RefreshButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    StopButton.Visibility = Visibility.Collapsed;
                    RefreshButton.Visibility = Visibility.Visible;
                }
            });
        }
        #region 按钮状态回黑方法
        /// <summary>
        /// Resets the star to the not-favorited "nsc" state and sets the switch button ripple to
        /// black.
        /// </summary>
        public void BlackButtons()
        {
            BookmarkButton.Tag = "nsc";
            CBrowserButton.RippleColor(Colors.Black);
        }
        #endregion

        /// <summary>
        /// Disables the switch button while the handler runs so repeated clicks are ignored. A
        /// nonzero code goes to ChangeBrowserFailedHandler; otherwise the new engine goes to
        /// ChangeBrowserSuccessedHandler. Exceptions are logged, and finally re-enables the button
        /// on every path, including when no handler is subscribed.
        /// </summary>
        private void CBrowserButton_Click(object sender, MouseButtonEventArgs e)
        {
            this.CBrowserButton.IsEnabled = false;

            try
            {
                if (ChangeBrowserHandler != null)
                {
                    Tuple<CysaliaBrowserType, int> tuple = ChangeBrowserHandler(false, null);
                    if (tuple.Item2 != 0)
                    {
                        ChangeBrowserFailedHandler?.Invoke(this, tuple.Item2);
                        return;
                    }

                    this.ChangeBrowserSuccessedHandler?.Invoke(this, tuple.Item1);
                    return;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.Error, ex.Message + ex.StackTrace);
            }
            finally
            {
                this.CBrowserButton.IsEnabled = true;
            }
        }

        public void SetAddressTextBoxUI(CysaliaBrowserType browserType)
        {
            // Chrome reserves 60 more pixels of right padding than IE (96 versus 36); SetCBtnUI
            // shows BrowserPercentView only for Chrome.
            AddressTextBox.Padding = browserType == CysaliaBrowserType.IE ? new Thickness(30, 3, 36, 3) : new Thickness(30, 3, 96, 3);
        }

        public void SetCBtnUI(CysaliaBrowserType browserType)
        {
            try
            {
                if (browserType == CysaliaBrowserType.Chrome)
                {
                    // Chrome clears the separate browserImage and changes only the button's image,
                    // whereas IE sets ie.png on both images.
                    this.browserImage.Source = null;
                    StaticFunctions.ChangeButtonImage("chrome.png", CBrowserButton.image);
                    CBrowserButton.ToolTip = "当前为Google浏览器，点击后切换到IE浏览器。";

                    this.BrowserPercentView.Visibility = Visibility.Visible;
                }
                else
                {
                    StaticFunctions.ChangeButtonImage("ie.png", this.browserImage);
                    StaticFunctions.ChangeButtonImage("ie.png", CBrowserButton.image);
                    CBrowserButton.ToolTip = "当前为IE浏览器，点击后切换到Google浏览器。";

                    this.BrowserPercentView.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes the text directly without the dispatcher, so callers must already be on the UI
        /// thread.
        /// </summary>
        public void SetPagePercennt(string percent)
        {
            this.BrowserPercentTextBlock.Text = percent;
        }
        /// <summary>
        /// 点击收藏星星
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BookmarkButton_Click(object sender, MouseButtonEventArgs e)
        {

        }

        private void drop_Opened(object sender, RoutedEventArgs e)
        {
            // The owner fills the dropdown each time it opens; drop_Closed clears the dropdown's
            // Child again on close.
            BookmarkHandler?.Invoke(drop);
        }

        private void drop_Closed(object sender, RoutedEventArgs e)
        {
            this.drop.Child = null;
        }

        #region 事件
        /// <summary>
        /// 后退按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            BackHandler?.Invoke();
        }
        /// <summary>
        /// 前进按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Forward_Click(object sender, RoutedEventArgs e)
        {
            ForwardHandler?.Invoke();
        }
        /// <summary>
        /// 刷新按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshHandler?.Invoke();
        }
        /// <summary>
        /// 停止加载按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // Switches the UI back to Refresh before notifying the owner, so the buttons change
            // even if no handler is subscribed.
            SetLoading(false);
            StopHandler?.Invoke();
        }
        #endregion

        public Button MarkButton
        {
            get { return BookmarkButton; }
        }

        public CustomDropDownControl CustomDropDownControl
        {
            get { return drop; }
        }

        public string Address { get; private set; }
        /// <summary>
        /// Serializes SetAddress calls so Address and the queued text box update are set together
        /// per call.
        /// </summary>
        private readonly object addrLock = new object();
        /// <summary>
        /// While true, textBox_TextChanged clears the suggestion list instead of rebuilding it.
        /// </summary>
        private bool IsSelectd = false;//判断下是否被选中

        private void textBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            AddressTextBox.SelectAll();
        }
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Enter is handled in textBox_KeyDown; here, other keys only mark the event handled when
        /// the box has text, and clear the suggestions when it is empty.
        /// </summary>
        private void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                try
                {
                    if (!StringEx.IsEmpty((sender as TextBox).Text))
                    {
                        try
                        {
                            e.Handled = true;
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        RetSetItemsSource();
                        e.Handled = true;
                    }

                }
                catch
                {

                }
            }
        }


        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtbox = (TextBox)sender;
            // Suggestions are rebuilt only for non-empty text when no suggestion click is in
            // progress; otherwise the list is cleared.
            if (!StringEx.IsEmpty(txtbox.Text) && !IsSelectd)
            {
                try
                {
                    SetHisData(txtbox.Text);
                    e.Handled = true;
                }
                catch
                {
                }
            }
            else
            {
                RetSetItemsSource();
            }

            var baseUrl = txtbox.Text;
            if (this.CheckCollectionHandler?.Invoke(baseUrl) == true)
            {
                BookmarkButton.Tag = "sc";
            }
            else
            {
                BookmarkButton.Tag = "nsc";
            }
        }

        private void BoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelectd = true;
            // Reads the URL from the panel's child at index 3, which is the hidden url TextBlock
            // added by SetHisData; changing that panel's child order breaks this lookup.
            string urlStr = ((((sender as ListBoxItem).Content as StackPanel).Children[3]) as TextBlock).Text;

            if (StringEx.IsEmpty(urlStr))
            {
                return;
            }
            // Clears the suggestions before navigating so the list does not stay open over the new
            // page.
            RetSetItemsSource();

            NavigateHandler?.Invoke(urlStr);
            IsSelectd = false;
            e.Handled = true;
        }

        /// <summary>
        /// Builds one row for each history entry whose URL key contains the text, using a
        /// case-sensitive ordinal match. Each row shows a spacer, an optional icon, the entry's
        /// value followed by " - " and the URL, and finally a hidden copy of the URL. When nothing
        /// matches, the list is cleared.
        /// </summary>
        public void SetHisData(string text)
        {
            // Copies the matches into a dictionary keyed by URL, with the values taken from
            // BrowserData.HistoryUrls.
            var hislist = (from x in BrowserData.HistoryUrls where x.Key.Contains(text) select x.Key).ToDictionary(x => x, y => BrowserData.HistoryUrls[y]);
            if (hislist.Count() > 0)
            {
                List<ListBoxItem> items = new List<ListBoxItem>();
                foreach (var item in hislist)
                {
                    var content = item.Value;
                    ListBoxItem listitem = new ListBoxItem();
                    listitem.Margin = new Thickness(0, 0, 0, 0);
                    listitem.PreviewMouseLeftButtonDown += BoxItem_PreviewMouseLeftButtonDown;
                    StackPanel panel = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        VerticalAlignment = System.Windows.VerticalAlignment.Stretch
                    };
                    var label = new Label() { Width = 4, Background = Brushes.Transparent, Height = 18, Margin = new Thickness(0, 0, 9, 0) };

                    panel.Children.Add(label);
                    var image = new Image() { Width = 16, Height = 16, Margin = new Thickness(0, 0, 5, 0) };
                    string iconFolder = System.IO.Path.Combine(BrowserData.UserDataBaseDir, "WebIcons");
                    // Creates the icon folder on first use, so later lookups do not fail on a
                    // missing directory.
                    if (!Directory.Exists(iconFolder))
                    {
                        Directory.CreateDirectory(iconFolder);
                    }
                    if (item.Key.IndexOf('/') >= 0)
                    {
                        iconFolder = System.IO.Path.Combine(iconFolder, item.Key.Substring(0, item.Key.IndexOf('/')) + ".ico");
                    }
                    if (File.Exists(iconFolder))
                    {
                        image.Source = new BitmapImage(new Uri(iconFolder, UriKind.Absolute));
                    }
                    else
                    {
                        image.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    panel.Children.Add(image);
                    TextBlock txtblock = new TextBlock()
                    {
                        Height = 20,
                        Text = content + " - " + item.Key,
                        Margin = new Thickness(0, 2, 0, 0),
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        MaxWidth = this.AddressTextBox.Width - 64
                    };
                    panel.Children.Add(txtblock);
                    TextBlock urltxtblock = new TextBlock()
                    {
                        Text = item.Key,
                        Visibility = Visibility.Collapsed,
                        TextTrimming = TextTrimming.CharacterEllipsis,
                    };
                    panel.Children.Add(urltxtblock);
                    listitem.Content = panel;

                    items.Add(listitem);
                }
                this.urlList.ItemsSource = items;
                // Preselects the first suggestion whenever the list is shown.
                this.urlList.SelectedIndex = 0;
            }
            else
            {
                RetSetItemsSource();
            }
        }

        /// <summary>
        /// Clearing ItemsSource empties the suggestion list; any exception here is ignored.
        /// </summary>
        public void RetSetItemsSource()
        {
            try
            {
                this.urlList.ItemsSource = null;
            }
            catch
            {
            }
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                RetSetItemsSource();

                // The text is trimmed, and whitespace-only input is ignored; the suggestions are
                // cleared in either case.
                string urlStr = AddressTextBox.Text.Trim();
                if (StringEx.IsEmpty(urlStr))
                {
                    return;
                }
                NavigateHandler?.Invoke(urlStr);
            }
        }

        private void textBox_GotMouseCapture(object sender, MouseEventArgs e)
        {

        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Puts the caret at the end of the text on focus; double-click uses
            // textBox_MouseDoubleClick to select everything instead.
            AddressTextBox.SelectionStart = AddressTextBox.Text.Length;
        }
        #region 计算使用
        /// <summary>
        /// Right margins are measured from rightWidth plus needSpace, with 2 pixels of gap and 30
        /// for the switch button area. The dropdown sits 10 pixels further in and the percent view
        /// 40 further. For example, rightWidth 100 and needSpace 0 give 132 for the canvas, 142 for
        /// the dropdown, 172 for the percent view and 102 for the switch border.
        /// </summary>
        internal void SetNavMargin(double rightWidth, double needSpace)
        {
            canvas.Margin = new Thickness(114, 0, rightWidth + 2 + 30 + needSpace, 0);
            drop.Margin = new Thickness(0, 0, rightWidth + 2 + 30 + 10 + needSpace, 0);
            this.BrowserPercentView.Margin = new Thickness(0, 0, rightWidth + 2 + 30 + 40 + needSpace, 0);
            this.CBtnBorder.Margin = new Thickness(0, 0, rightWidth + 2 + needSpace, 0);
        }
        #endregion
    }
}
