/*
 * Shows a dialog that confirms a download: the user chooses a file name and a target folder, and
 * the window reports the choice to the caller. The folder combo box is bound to a view model list
 * that is restored from a JSON file next to the executable, topped up from the ini settings, and
 * written back only when Download is clicked. Picking a folder updates the free-space text, while
 * the last entry of the list clears the history. The caller subscribes to the two handler fields
 * before showing the window.
 */
using Browser.BrowserCore;
using Browser.BrowserUI;
using Browser.BrowserUI.Controls.HintUI;
using Browser.Utils;
using Browser.Utils.Files;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using Newtonsoft.Json;
using Browser.Utils.SysCommon;
using Browser.Utils.PCApi;

using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using MessageBox = System.Windows.MessageBox;

namespace Browser.TaxCommon.Downloads
{
    /// <summary>
    /// NewDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewDownloadWindow : Window
    {
        #region Property

        private NewDownloadViewModel vm { get; set; }

        public CompletedDelegate CancelButtionDidClickedHandler;

        /// <summary>
        /// Invoked with the final full file path and the view model's IsOpenWhenDownloaded flag.
        /// </summary>
        public CompletedWithStringDelegate DownloadButtionDidClickedHandler;

        /// <summary>
        /// Kept as a real list entry and also used as a sentinel: selecting it in the combo box
        /// empties the history.
        /// </summary>
        static string ComboBoxCleanText = "清除记录";
        /// <summary>
        /// JSON array of folder strings, read in the constructor and overwritten by
        /// updateSaveDownloadPaths.
        /// </summary>
        static string SaveDownloadPath = Path.Combine(ProcessUtil.GetCurExePath(), "downloadSavePath");

        #endregion

        #region CreateUI

        /// <summary>
        /// 构造函数
        /// </summary>
        public NewDownloadWindow(string downloadLink, string fileName, string fileSize)
        {
            this.InitializeComponent();

            this.vm = new NewDownloadViewModel(downloadLink, fileName, fileSize);

            //恢复本地记录下载路径
            var downloadPathList = JsonConvert.DeserializeObject<ObservableCollection<string>>(FileUtil.ReadAllText(SaveDownloadPath));

            bool isUsedCustomDownloadPath = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "IsUsedCustomDownloadPath", "false").ToBool();
            string customDownloadPath = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "CustomDownloadPath", KnownFolder.DefDownloadsPath());

            // A missing, empty or unreadable history falls back to the configured folder plus the
            // clear entry, so the combo box never starts without that entry.
            this.vm.DownloadPathList = downloadPathList != null && downloadPathList.Count > 0 ? downloadPathList :
                new ObservableCollection<string> { customDownloadPath, ComboBoxCleanText };

            if (isUsedCustomDownloadPath)
            {
                //如果当前路径已在下载列表，则将其移至第一,否则添加到第一位，最多显示8条
                int customDownloadIndex = this.vm.DownloadPathList.IndexOf(customDownloadPath);
                if (customDownloadIndex == -1)
                {
                    // The cap of 8 applies only at exactly 8 items. RemoveAt(6) drops the
                    // second-to-last entry so the clear entry stays last; for example
                    // [A,B,C,D,E,F,G,clear] becomes [custom,A,B,C,D,E,F,clear].
                    if (this.vm.DownloadPathList.Count == 8)
                    {
                        this.vm.DownloadPathList.RemoveAt(6);
                        this.vm.DownloadPathList.Insert(0, customDownloadPath);
                    }
                    else
                    {
                        this.vm.DownloadPathList.Insert(0, customDownloadPath);
                    }
                }
                else
                {
                    // An already listed folder is moved rather than inserted again, so it is not
                    // duplicated.
                    this.vm.DownloadPathList.Move(customDownloadIndex, 0);
                }

            }

            // Bound only after the list is final, so the combo box sees its finished order.
            this.DataContext = this.vm;

            this.fileNameTextBox.LostFocus += fileNameTextBox_LostFocus;
            this.fileNameTextBox.GotFocus += fileNameTextBox_GotFocus;
            this.fileNameTextBox.PreviewMouseDown += fileNameTextBox_PreviewMouseDown;
            StaticFunctions.WriteClickLogToServer?.Invoke(2, "下载弹窗：" + downloadLink);
        }

       
        #endregion

        #region Event
        private void dowloadLinkCopy_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetDataObject(this.vm.DownloadLink);
            ResultMsgWindow msgWnd = new ResultMsgWindow("复制下载链接成功", 3000, MessageType.WARNING_MESSAGE)
            {
                Owner = BrowserData.ActiveMainWindow
            };
            msgWnd.ShowDialog();
        }

        private void selectDirPath_Click(object sender, RoutedEventArgs e)
        {
            var openFileDlg = new SaveFileDialog();

            openFileDlg.FileName = this.vm.FileName;
            var extension = Path.GetExtension(this.vm.FileName);
            // For "a.pdf" the extension is ".pdf", which gives the filter "pdf文件 (*.pdf)|*.pdf".
            openFileDlg.Filter = extension.Trim(new char[] { '.' }) + "文件 (*"+ extension + ")|*" + extension;
            openFileDlg.AddExtension = true;
            openFileDlg.RestoreDirectory = true;
            var dialogResultType = openFileDlg.ShowDialog();
            if (dialogResultType == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(openFileDlg.FileName))
            {
                this.vm.FileName = Path.GetFileName(openFileDlg.FileName);
                var path = Path.GetDirectoryName(openFileDlg.FileName);

                // The list has fewer than 2 items after the history was cleared. The clear entry
                // is added back only when the list was empty, meaning it now holds just the new
                // folder.
                if (this.vm.DownloadPathList.Count < 2)
                {
                    this.vm.DownloadPathList.Insert(0, path);
                    if (this.vm.DownloadPathList.Count == 1)
                    {
                        this.vm.DownloadPathList.Add(ComboBoxCleanText);
                    }

                }
                else if (this.vm.DownloadPathList.Count >= 2 && this.vm.DownloadPathList.Count < 8)
                {
                    this.vm.DownloadPathList.Insert(0, path);
                }
                else
                {
                    // This uses the same cap of 8 as the constructor. The chosen folder is
                    // inserted even if it is already listed.
                    this.vm.DownloadPathList.RemoveAt(6);
                    this.vm.DownloadPathList.Insert(0, path);
                }
                // Selecting index 0 raises ComboBox_SelectionChanged, which refreshes the
                // free-space text for the new folder.
                this.comboBox.SelectedIndex = 0;
            }
        }

        private void Download_Button_Click(object sender, RoutedEventArgs e)
        {
            StaticFunctions.WriteClickLogToServer?.Invoke(3, "下载确认：" + this.vm.DownloadLink);
            var savePath = this.comboBox.SelectedValue as string;
            // With no folder selected, the click does nothing and the window stays open.
            if (string.IsNullOrEmpty(savePath)) { return; }
            // For example, "D:\dl" plus "a.pdf" gives "D:\dl\a.pdf", and "D:\dl\" does not get a
            // second backslash.
            savePath = savePath.EndsWith("\\") ? savePath + vm.FileName : savePath + "\\" + vm.FileName;

            //保存路径和生成新路径
            savePath = FileUtil.GetNewPathForDupes(savePath);
            // The handler receives the path returned by GetNewPathForDupes, not the joined path.
            DownloadButtionDidClickedHandler?.Invoke(savePath, this.vm.IsOpenWhenDownloaded);

            // The history is saved only here, so a cancelled dialog discards any folders added
            // while it was open.
            this.updateSaveDownloadPaths();
            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            CancelButtionDidClickedHandler?.Invoke();
            this.Close();
        }

        /// <summary>
        /// 下拉框发生变化时,获取磁盘剩余空间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Clear() below raises this event again with an empty list, and this guard ends that
            // second call.
            if (this.vm.DownloadPathList.Count == 0) { return; }
            var path = this.comboBox.SelectedValue as string;
            //点击清除则清空下载路径记录
            if (ComboBoxCleanText.Equals(path))
            {
                this.vm.DownloadPathList.Clear();
                this.vm.DiskRemainSize = "剩：";
            }
            else
            {
                this.vm.DiskRemainSize = "剩：" + this.getHardDishRemainSize(path);
            }

        }

        #endregion

        #region func

        /// <summary>
        /// 保存下载路径至本地
        /// </summary>
        private void updateSaveDownloadPaths()
        {
            string saveSavePaths = JsonConvert.SerializeObject(this.vm.DownloadPathList);
            FileUtil.WriteAllText(SaveDownloadPath , saveSavePaths);
        }

        /// <summary>
        /// 获取磁盘剩余空间 显示
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string getHardDishRemainSize(string path)
        {

            if (string.IsNullOrEmpty(path))
            {
                return "0MB";
            }

            // Only the first character is passed as the drive, so "D:\dl" queries "D".
            return FileUtil.ConvertFileSize(FileUtil.GetHardDiskSpace(path.Substring(0, 1)));
        }
        #endregion

        #region 文件名文本框选中前缀
        /// <summary>
        /// This claims the first click and focuses the box, so the click cannot place a caret and
        /// undo the selection made in GotFocus.
        /// </summary>
        private void fileNameTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.fileNameTextBox.Focus();
            e.Handled = true;
        }
        private void fileNameTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selects the text before the first dot; for "report.v2.pdf" that is "report", 6
            // characters.
            string filename = this.fileNameTextBox.Text.Split(new char[] { '.' }).FirstOrDefault();
            if (!string.IsNullOrEmpty(filename))
                this.fileNameTextBox.Select(0, filename.Length);
            // Unhooked while focused so later clicks position the caret normally. LostFocus hooks
            // it again, keeping exactly one subscription.
            this.fileNameTextBox.PreviewMouseDown -= new MouseButtonEventHandler(fileNameTextBox_PreviewMouseDown);
        }
        private void fileNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.fileNameTextBox.PreviewMouseDown += new MouseButtonEventHandler(fileNameTextBox_PreviewMouseDown);
        }


        #endregion
    }
}
