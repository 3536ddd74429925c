using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// 无边框透明窗口，只承载传入的控件（弹框、蒙层上的子窗口）
    /// </summary>
    public class EmptyWindow : Window
    {
        public EmptyWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// 模态显示，未指定 Owner 时以当前浏览器窗口为 Owner
        /// </summary>
        public bool? ShowDialog(FrameworkElement content, double width, double height)
        {
            SetContent(content, width, height);
            if (Owner == null && BrowserData.ActiveMainWindow != null && BrowserData.ActiveMainWindow.IsLoaded)
            {
                Owner = BrowserData.ActiveMainWindow;
            }
            return ShowDialog();
        }

        public void Show(Control content, double width, double height)
        {
            SetContent(content, width, height);
            Show();
        }

        private void SetContent(FrameworkElement content, double width, double height)
        {
            Width = width;
            Height = height;
            Content = content;
        }
    }
}
