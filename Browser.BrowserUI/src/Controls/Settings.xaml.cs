/*
 * Code-behind for the settings panel. On load it reads CloseType from the Base section of the ini
 * file and sets the Close2Hide checkbox to match. Afterwards, checking the box writes "0" and
 * unchecking it writes "1". The close button only raises CloseClick for the host to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Browser.BrowserCore.IE;
using Browser.Utils.SysCommon;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// Settings.xaml 的交互逻辑
    /// </summary>
    public partial class Settings : UserControl
    {

        public Settings()
        {
            InitializeComponent();
            Loaded += Settings_Loaded;
        }

        public event Action CloseClick;
        private bool isFirst = true;

        private void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            // "0" is the default when the key is absent. Only "1" unchecks the box; any other
            // value leaves its XAML state.
            var closeType = IniManager.GetStringValue(BrowserData.ExeConfigPath, "Base", "CloseType", "0");

            if (closeType == "1") {
                Close2Hide.IsChecked = false;
            }
            // Until this point the checkbox handlers return early, so checkbox events raised while
            // the stored value is applied do not write back to the ini file.
            isFirst = false;
        }
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void IESettingBtn_Click(object sender, RoutedEventArgs e)
        {
            IEUtil.IneternetOption();
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseClick?.Invoke();
        }

        private void Close2Hide_Checked(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                return ;
            }
            // Checked maps to CloseType "0", the same value Settings_Loaded treats as the default.
            IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "CloseType", "0");
        }

        private void Close2Hide_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                return;
            }
            IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "CloseType", "1");
        }
    }
}
