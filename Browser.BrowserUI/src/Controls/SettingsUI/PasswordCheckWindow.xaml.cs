/*
 * Shows a password prompt that, on confirm, hands the text typed into txb to a CheckEventHandler
 * subscriber, and raises CloseEventHandler or CancelEventHandler for its close and cancel buttons.
 * Each button follows one pattern: if a subscriber exists, it decides what happens next; if none
 * exists, the control closes the mask itself through MaskHelper.CloseMask.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Browser.BrowserUI.Controls.HintUI;

namespace Browser.BrowserUI.Controls.SettingsUI
{
    /// <summary>
    /// PasswordCheckWindow.xaml 的交互逻辑
    ///密码提示控件
    /// </summary>
    public partial class PasswordCheckWindow : UserControl
    {
        public PasswordCheckWindow()
        {
            InitializeComponent();
        }

        public event EventHandler CloseEventHandler;
        public event EventHandler CancelEventHandler;
        /// <summary>
        /// Carries only the raw text of txb, not sender and event args, so subscribers receive the
        /// entered password directly.
        /// </summary>
        public event Action<string> CheckEventHandler;

        /// <summary>
        /// 确认按钮
        ///  <para>返回用户输入的密码</para>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CheckEventHandler?.Invoke(this.txb.Text);
            // The null check runs after the invoke, so a sole subscriber that unsubscribes inside
            // its own handler leaves the event null and also causes CloseMask.
            if (this.CheckEventHandler == null)
            {
                MaskHelper.CloseMask();
            }
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
