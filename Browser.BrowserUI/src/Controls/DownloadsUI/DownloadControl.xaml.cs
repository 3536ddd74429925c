/*
 * Shows the newest downloads in a small panel and passes each item's actions to the DownloadTool
 * singleton. The constructor subscribes to the tool's download-began and window-activated events
 * and binds the view to a new DownloadControlViewModel, whose DownloadList every handler here
 * reads or changes. New downloads are pushed to the top of that list. The host hears about them
 * through the ShowView, CheckAllClick and ClosedClick callbacks, any of which may be left null.
 */
using System;
using System.Windows.Controls;
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Downloads;
using Browser.BrowserUI.Models.DownloadsUI;
using System.Windows;
using Browser.Utils.SysCommon;

namespace Browser.BrowserUI.Controls.DownloadsUI
{
    public partial class DownloadControl : UserControl
    {
        public DownloadControlViewModel VM { get; set; }
        public Action ShowView;
        public Action CheckAllClick;
        public Action ClosedClick;

        public DownloadControl()
        {
            InitializeComponent();
            DownloadTool.GetInstance().DownloadBeganHandler += DownloadTool_DownloadBeganHandler;
            DownloadTool.GetInstance().WindowActivatedHandler += DownloadTool_WindowActivatedHandler;
            VM = new DownloadControlViewModel();
            this.DataContext = VM;
        }

        private void ClosedButton_Click(object sender, RoutedEventArgs e)
        {
            // The host is notified before the list is emptied, so its callback still sees the
            // current items.
            ClosedClick?.Invoke();
            VM.DownloadList.Clear();
        }

        private void CheckAllButton_Click(object sender, RoutedEventArgs e)
        {
            CheckAllClick?.Invoke();
        }

        private void PopupButtion_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DownloadModel downloadModel = btn.DataContext as DownloadModel;
            // The item's popup is closed first, whichever Tag was clicked.
            downloadModel.IsShowDownloadControlPopup = false;
            string str = btn.Tag as string;
            if (str != null)
            {
                // The button's Tag selects the action; a missing, non-string or unknown Tag only
                // closes the popup.
                switch (str)
                {
                    case "OpenFile":
                        DownloadTool.GetInstance().OpenFile(downloadModel);
                        break;
                    case "ShowInFolder":
                        DownloadTool.GetInstance().ShowInFolder(downloadModel);
                        break;
                    case "Pause":
                        // Pause works as a toggle: a paused item is resumed and the button gets
                        // the pause caption back, otherwise the item is paused and the button
                        // shows the resume caption.
                        if (downloadModel.IsPaused)
                        {
                            btn.Content = "暂停";
                            DownloadTool.GetInstance().ResumedDownload(downloadModel);
                        }
                        else
                        {
                            btn.Content = "继续";
                            DownloadTool.GetInstance().PausedDownload(downloadModel);
                        }
                        break;
                    case "Cancel":
                        DownloadTool.GetInstance().CancelledDownload(downloadModel);
                        break;
                    default:
                        break;
                }
            }
        }

        private void DownloadItem_Click(object sender, RoutedEventArgs e)
        {
            Grid grid = (Grid)sender;
            DownloadModel downloadModel = grid.DataContext as DownloadModel;
            DownloadTool.GetInstance().OpenFile(downloadModel);
        }

        private void DownloadTool_DownloadBeganHandler(DownloadModel model)
        {
            // The ini key is read on every new download and defaults to "true" when absent; when
            // false, the item is not added and ShowView is not raised.
            var isShown = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsShowedDownloadProgressUI", "true").ToBool();
            if (isShown)
            {
                // Keeps at most six rows, newest first: with six items the one at index 5 is
                // removed and the new one goes in at index 0, leaving six.
                if (VM.DownloadList.Count >= 6)
                {
                    VM.DownloadList.RemoveAt(5);
                }
                VM.DownloadList.Insert(0, model);
                ShowView?.Invoke();
            }
        }

        private void DownloadTool_WindowActivatedHandler()
        {
            // Each time the window is activated, the current list is handed to
            // DownloadTool.CheckIsDeleted.
            DownloadTool.GetInstance().CheckIsDeleted(VM.DownloadList);
        }

        public void ClosedAllPopup()
        {
            foreach (DownloadModel item in VM.DownloadList)
            {
                item.IsShowDownloadControlPopup = false;
            }
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            // A null sender ends here; otherwise the ToggleButton above the popup is unchecked so
            // its state matches the closed popup.
            if (sender == null)
            {
                return;
            }
            UIElement element = sender as UIElement;
            System.Windows.Controls.Primitives.ToggleButton toggleButton = element.TryFindParent<System.Windows.Controls.Primitives.ToggleButton>();
            toggleButton.IsChecked = false;
        }

        private void toggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it from bubbling to handlers on ancestor elements.
            e.Handled = true;
        }

        private void DownloadItem_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Button button = (Button)sender;
            DownloadModel downloadModel = button.DataContext as DownloadModel;
            DownloadTool.GetInstance().OpenFile(downloadModel);
        }
    }
}
