using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls.DownloadsUI
{
    /// <summary>
    /// 下载记录页的一条记录（DataContext 为 DownloadModel）：左侧按钮按状态取消/在文件夹中显示/重新下载，右上角删除
    /// </summary>
    public partial class DownloadListItem : UserControl
    {
        public event RoutedEventHandler LeftButtonClick;

        public event RoutedEventHandler DeleteClick;

        public DownloadListItem()
        {
            InitializeComponent();
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            LeftButtonClick?.Invoke(this, e);
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteClick?.Invoke(this, e);
        }
    }
}
