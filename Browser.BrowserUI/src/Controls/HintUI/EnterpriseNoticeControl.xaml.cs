/*
 * Shows a simpler notice card with a text message, a main button, an optional second button and an
 * optional close button. The first constructor keeps the second button's caption from the XAML and
 * shows that button only on request; the second sets its caption and always shows it. Button_Click
 * and btn_Close_Click raise ClickEventHandler and CloseEventHandler, and they call
 * MaskHelper.CloseMask themselves only when the event has no subscriber.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls.HintUI
{
    /// <summary>
    /// EnterpriseNoticeControl.xaml 的交互逻辑
    /// </summary>
    public partial class EnterpriseNoticeControl : UserControl
    {
        public event EventHandler ClickEventHandler;
        public event EventHandler CloseEventHandler;
        public EnterpriseNoticeControl(string Notice, string btnName = "立即维护",bool showCancelBtn = false,bool showClose = true)
        {
            InitializeComponent();
            this.txtNotice.Text = Notice;
            this.btn_OK.Content = btnName;
            btn_Cancel.Visibility = showCancelBtn ? Visibility.Visible : Visibility.Collapsed;
            btn_Close.Visibility = showClose ? Visibility.Visible : Visibility.Collapsed;
        }
        public EnterpriseNoticeControl(string Notice, string btnName,string btn2Name, bool showClose = true)
        {
            InitializeComponent();
            this.txtNotice.Text = Notice;
            this.btn_OK.Content = btnName;
            this.btn_Cancel.Content = btn2Name;
            btn_Cancel.Visibility = Visibility.Visible;
            btn_Close.Visibility = showClose ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// As in CustomNoticeControl, the subscriber check runs after the invoke.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ClickEventHandler?.Invoke(sender, e);
            if (ClickEventHandler == null)
                MaskHelper.CloseMask();
        }
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.CloseEventHandler?.Invoke(sender, e);
            if (CloseEventHandler == null)
                MaskHelper.CloseMask();
        }
    }
}
