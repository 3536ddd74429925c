/*
 * Shows a password-change panel whose confirm, close and cancel buttons each raise their own
 * EventHandler event with the button's sender and args. As with the password prompt, a button that
 * has no subscriber closes the mask through MaskHelper.CloseMask instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Browser.BrowserUI.Controls.HintUI;

namespace Browser.BrowserUI.Controls.SettingsUI
{
    /// <summary>
    /// UpdatePasswordControl.xaml 的交互逻辑
    /// 修改密码信息
    /// </summary>
    public partial class UpdatePasswordControl : UserControl
    {
        public UpdatePasswordControl()
        {
            InitializeComponent();
        }

        public event EventHandler CloseEventHandler;
        public event EventHandler CancelEventHandler;
        public event EventHandler ClickEventHandler;
        
        /// <summary>
        /// Unlike the prompt's confirm, this passes only sender and event args, not any entered
        /// value.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ClickEventHandler?.Invoke(sender, e);
            if (ClickEventHandler == null)
            {
                MaskHelper.CloseMask();
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            CloseEventHandler?.Invoke(sender, e);
            if (CloseEventHandler == null)
            {
                MaskHelper.CloseMask();
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            CancelEventHandler?.Invoke(sender, e);
            if (CancelEventHandler == null)
            {
                MaskHelper.CloseMask();
            }
        }
    }
}
