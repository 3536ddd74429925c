/*
 * Builds a notice card that shows either a text message or an embedded element, with an icon, a
 * title, up to two option buttons and a close button, and reports clicks through three events. The
 * first constructor lays the card out where its container places it. The second also pins the card
 * to the top-left and sets its margin from screen points taken from the active main window, so it
 * appears next to an anchor element. Both constructors set up the buttons first, then choose icon,
 * text and size caps by OptionType. Each click handler raises its event and calls
 * MaskHelper.CloseMask itself only when the event has no subscriber.
 */
using Browser.BrowserUI.AllExtensions;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Browser.BrowserUI.Controls.HintUI
{
    /// <summary>
    /// CustomNoticeControl.xaml 的交互逻辑
    /// </summary>
    public partial class CustomNoticeControl : UserControl
    {
        /// <summary>
        /// Subscribing to one of these events takes over dismissal: the matching click handler then
        /// only raises the event and leaves MaskHelper.CloseMask to the subscriber.
        /// </summary>
        public event EventHandler ClickEventHandler;
        public event EventHandler CloseEventHandler;
        public event EventHandler CancelEventHandler;

        /// <summary>
        /// content is read with ToString in every branch except where a FrameworkElement is
        /// embedded, so it must not be null.
        /// </summary>
        public CustomNoticeControl(object content, string title = "", string[] optionBtnContent = null, OptionType optionType = OptionType.WARNING_MESSAGE, bool IsShowCloseBtn = true)
        {
            InitializeComponent();
            if (IsShowCloseBtn)
                btn_Close.Visibility = Visibility.Visible;
            else
                btn_Close.Visibility = Visibility.Collapsed;
            // A null array leaves the captions and visibility of both buttons as the XAML sets
            // them.
            if (optionBtnContent != null)
            {
                // With one entry only the left button shows, and its margin is cleared.
                if (optionBtnContent.Length == 1)
                {
                    btn_left.Content = optionBtnContent[0];
                    btn_right.Visibility = Visibility.Collapsed;
                    btn_left.Margin = new Thickness(0);
                }
                else
                {
                    // Arrays of any other length are read at indexes 0 and 1, so they need at
                    // least two entries, and later entries are ignored. A blank or whitespace
                    // entry hides that button; for example {"", "OK"} shows only the right one.
                    btn_left.Content = optionBtnContent[0];
                    if (string.IsNullOrWhiteSpace(optionBtnContent[0]))
                    {
                        btn_left.Visibility = Visibility.Collapsed;
                        btn_left.Margin = new Thickness(0);
                    }

                    btn_right.Content = optionBtnContent[1];
                    if (string.IsNullOrWhiteSpace(optionBtnContent[1]))
                    {
                        btn_right.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // Every text type caps the card at 748 wide by 321 high. The two CONTROL_ types set no
            // cap, so an embedded element is not limited by it. Any value not listed falls back to
            // the warning icon and layout.
            switch (optionType)
            {
                case OptionType.SUCCESS_MESSAGE:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Success.png"));
                    this.txtNotice.Text = content.ToString();
                    this.headerTb.Text = title;
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                case OptionType.WARNING_MESSAGE:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Warning.png"));
                    this.txtNotice.Text = content.ToString();
                    this.headerTb.Text = title;
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                case OptionType.ERROR_MESSAGE:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Fail.png"));
                    this.txtNotice.Text = content.ToString();
                    this.headerTb.Text = title;
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                // NONE_HEADER hides both the icon and the title, so title is not used.
                case OptionType.NONE_HEADER:
                    imageIcon.Visibility = Visibility.Collapsed;
                    this.txtNotice.Text = content.ToString();
                    headerTb.Visibility = Visibility.Collapsed;
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                case OptionType.CONTROL_MESSAGE:
                    imageIcon.Visibility = Visibility.Collapsed;
                    this.headerTb.Text = title;
                    // A FrameworkElement is added to contentDp and sv is hidden. WPF rejects a
                    // child that already has a logical parent, so the element passed in must not
                    // already sit in another panel. Any other content is shown as its ToString
                    // text.
                    FrameworkElement ele = content as FrameworkElement;
                    if (ele != null)
                    {
                        contentDp.Visibility = Visibility.Visible;
                        contentDp.Children.Add(ele);
                        sv.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.txtNotice.Text = content.ToString();
                    }
                    break;
                case OptionType.CONTROL_NONE:
                    // With an element, the bottom buttons, the header and the line are hidden, so
                    // the card shows only that element, and title is ignored.
                    FrameworkElement eles = content as FrameworkElement;
                    if (eles != null)
                    {
                        bottomBtns.Visibility = Visibility.Collapsed;
                        headerDp.Visibility = Visibility.Collapsed;
                        line.Visibility = Visibility.Collapsed;
                        this.contentDp.Visibility = this.Visibility;
                        this.contentDp.Children.Add(eles);
                    }
                    else
                    {
                        this.txtNotice.Text = content.ToString();
                    }
                    break;
                case OptionType.NOICON_MESSAGE:
                    imageIcon.Visibility = Visibility.Collapsed;
                    this.txtNotice.Text = content.ToString();
                    this.headerTb.Text = title;
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                default:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Warning.png"));
                    this.txtNotice.Text = content.ToString();
                    this.headerTb.Text = title;
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="siteFrameworkElement">依赖控件则比较精准的贴近，页面位置（现在计算为左上角为0，0，窗体最小化还原有偏差）</param>
        public CustomNoticeControl(object content, double offsetX, double offsetY, FrameworkElement siteFrameworkElement, string title = "", string[] optionBtnContent = null, OptionType optionType = OptionType.WARNING_MESSAGE)
        {
            // Unlike the first constructor, this one leaves the close button as the XAML sets it.
            InitializeComponent();
            // Top-left alignment makes the margin act as an offset from the container's top-left
            // corner, which the margin computed below relies on.
            this.VerticalAlignment = VerticalAlignment.Top;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            // Without an active main window no margin is set, and the card stays at its
            // container's top-left corner.
            if (BrowserData.ActiveMainWindow != null)
            {
                // The main window's Content must be a WindowContent, because windowContent is used without
                // a check.
                WindowContent windowContent = BrowserData.ActiveMainWindow.Content as WindowContent;
                // startPoint is the window content's top-left corner on screen; position becomes
                // the anchor's top-left corner on screen.
                Point startPoint = windowContent.PointToScreen(new Point(0, 0));
                Point position = new Point(0, 0);
                if (siteFrameworkElement == null)
                {
                    // With no anchor element, the first Image in a depth-first walk of the window
                    // content is used. If there is none, the anchor stays at screen (0, 0).
                    position = windowContent.VisualTreeDepthFirstTraversal().OfType<Image>().FirstOrDefault()?.PointToScreen(new Point(0, 0)) ?? position;
                }
                else
                    position = siteFrameworkElement.PointToScreen(new Point(0, 0));
                // When maximized, the anchor's screen position is used as is; otherwise it is made
                // relative to the window content. Both paths add the offsets and subtract 24. For
                // example, with the content at screen (100, 50), the anchor at (300, 200) and
                // offsets (10, 5), the normal window gives left 300-100+10-24 = 186 and top
                // 200-50+5-24 = 131, while the maximized window gives 286 and 181.
                if (BrowserData.ActiveMainWindow.WindowState == WindowState.Maximized)
                {
                    this.Margin = new Thickness(position.X + offsetX - 24, position.Y + offsetY - 24, 0, 0);
                }
                else
                    //margin这么设置存在最大化窗体需要减去左边24
                    this.Margin = new Thickness(position.X - startPoint.X + offsetX - 24, position.Y - startPoint.Y + offsetY - 24, 0, 0);
            }

            // The button rules are the same as in the first constructor.
            if (optionBtnContent != null)
            {
                if (optionBtnContent.Length == 1)
                {
                    btn_left.Content = optionBtnContent[0];
                    btn_right.Visibility = Visibility.Collapsed;
                    btn_left.Margin = new Thickness(0);
                }
                else
                {
                    btn_left.Content = optionBtnContent[0];
                    if (string.IsNullOrWhiteSpace(optionBtnContent[0]))
                    {
                        btn_left.Visibility = Visibility.Collapsed;
                        btn_left.Margin = new Thickness(0);
                    }

                    btn_right.Content = optionBtnContent[1];
                    if (string.IsNullOrWhiteSpace(optionBtnContent[1]))
                    {
                        btn_right.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // The layouts match the first constructor, except that here title is applied only for
            // CONTROL_MESSAGE and NOICON_MESSAGE. SUCCESS, WARNING, ERROR and the default case
            // leave headerTb untouched.
            switch (optionType)
            {
                case OptionType.SUCCESS_MESSAGE:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Success.png"));
                    this.txtNotice.Text = content.ToString();
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                case OptionType.WARNING_MESSAGE:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Warning.png"));
                    this.txtNotice.Text = content.ToString();
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                case OptionType.ERROR_MESSAGE:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Fail.png"));
                    this.txtNotice.Text = content.ToString();
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                case OptionType.NONE_HEADER:
                    imageIcon.Visibility = Visibility.Collapsed;
                    headerTb.Visibility = Visibility.Collapsed;
                    this.txtNotice.Text = content.ToString();
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                case OptionType.CONTROL_MESSAGE:
                    imageIcon.Visibility = Visibility.Collapsed;
                    this.headerTb.Text = title;
                    FrameworkElement ele = content as FrameworkElement;
                    if (ele != null)
                    {
                        contentDp.Visibility = Visibility.Visible;
                        contentDp.Children.Add(ele);
                        sv.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.txtNotice.Text = content.ToString();
                    }
                    break;
                case OptionType.CONTROL_NONE:
                    FrameworkElement eles = content as FrameworkElement;
                    if (eles != null)
                    {
                        bottomBtns.Visibility = Visibility.Collapsed;
                        headerDp.Visibility = Visibility.Collapsed;
                        line.Visibility = Visibility.Collapsed;
                        this.contentDp.Visibility = this.Visibility;
                        // Unlike the first constructor, CONTROL_NONE here also clears contentDp's
                        // margin.
                        this.contentDp.Margin = new Thickness(0);
                        this.contentDp.Children.Add(eles);
                    }
                    else
                    {
                        this.txtNotice.Text = content.ToString();
                    }
                    break;
                case OptionType.NOICON_MESSAGE:
                    imageIcon.Visibility = Visibility.Collapsed;
                    this.txtNotice.Text = content.ToString();
                    this.headerTb.Text = title;
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
                default:
                    imageIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Warning.png"));
                    this.txtNotice.Text = content.ToString();
                    this.MaxHeight = 321;
                    this.MaxWidth = 748;
                    break;
            }
        }
        /// <summary>
        /// Raises ClickEventHandler with the clicked button as sender, and calls
        /// MaskHelper.CloseMask only if there is no subscriber. The null check runs after the
        /// invoke, so a subscriber that unsubscribes during the call also causes the mask to close.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ClickEventHandler?.Invoke(sender, e);
            if (ClickEventHandler == null)
                MaskHelper.CloseMask();
        }
        /// <summary>
        /// Same pattern, using CloseEventHandler.
        /// </summary>
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.CloseEventHandler?.Invoke(sender, e);
            if (CloseEventHandler == null)
                MaskHelper.CloseMask();
        }
        /// <summary>
        /// Same pattern, using CancelEventHandler.
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.CancelEventHandler?.Invoke(sender, e);
            if (CancelEventHandler == null)
                MaskHelper.CloseMask();
        }

        /// <summary>
        /// 修改第一个按钮的边框颜色
        /// </summary>
        /// <param name="bursh">按钮边框颜色(#LightBlue</param>
        public void SetLeftButtonBorderBrush(string bursh)
        {
            // ColorConverter accepts a named color or a hex string such as "#FF0000". The string
            // is parsed on every call, and a string it cannot parse throws before the brush is
            // assigned.
            btn_left.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(bursh));
        }

        /// <summary>
        /// 修改第一个按钮文字的颜色
        /// </summary>
        /// <param name="bursh">按钮文字颜色(#LightBlue</param>
        public void SetLeftButtonForeground(string bursh)
        {
            // Uses the same parsing as SetLeftButtonBorderBrush, applied to the left button's text
            // color.
            btn_left.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(bursh));
        }
        /// <summary>
        /// 修改自定义控件的大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetSize(double width, double height)
        {
            // These set fixed values, but in WPF MaxWidth and MaxHeight win over Width and Height.
            // After a text type has set its caps, SetSize(800, 400) still renders at most 748 by
            // 321.
            this.Width = width;
            this.Height = height;
        }
    }
}
