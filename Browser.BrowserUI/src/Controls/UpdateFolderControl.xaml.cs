/*
 * Dialog content for naming a folder. On load it focuses the name box and selects its text. Cancel
 * only raises CloseEvent and leaves closing to the listener. Commit raises CommitEvent with the
 * typed text and then closes the window that hosts the control, if there is one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// UpdateFolderControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateFolderControl : UserControl
    {
        public UpdateFolderControl()
        {
            InitializeComponent();
            Loaded += UpdateFolderControl_Loaded;
        }

        private void UpdateFolderControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting all lets the first keystroke replace a prefilled name.
            txb.Focus();
            txb.SelectAll();
        }

        public event Action CloseEvent;
        public event Action<string> CommitEvent;
        /// <summary>
        /// Exposes the text box so callers can prefill the name before showing the dialog.
        /// </summary>
        public TextBox NameTextBox { get => txb; }

        /// <summary>
        /// 取消按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseEvent?.Invoke();
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void commitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Listeners run before the window closes, while the control is still in the window.
            CommitEvent?.Invoke(txb.Text);
            var parentWindow = Window.GetWindow(this);
            // GetWindow returns null when the control is not inside a Window; nothing is closed
            // then.
            parentWindow?.Close();
        }
    }
}
