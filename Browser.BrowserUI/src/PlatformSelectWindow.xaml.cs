/*
 * A two-option picker window: clicking either panel rewrites the ShowUIType value in settings.json
 * and in the ini file at BrowserData.ExeConfigPath ("1" for hszPlatform, "3" for hyPlatform), ends
 * Browser.Robot.exe, then hides the window. The close button instead sets IsClosed and closes the
 * window. Hover handlers tint each panel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Browser.Utils.SysCommon;
using System.IO;

namespace Browser.BrowserUI
{
    /// <summary>
    /// PlatformSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlatformSelectWindow : Window
    {
        public PlatformSelectWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set true only by the close button; the panel clicks call Hide, so it stays false and the
        /// caller can tell a choice from a dismissal.
        /// </summary>
        public bool IsClosed { get; set; }
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            IsClosed = true;
            Close();
        }

        /// <summary>
        /// Splits the JSON text on commas, takes the first piece containing ShowUIType, keeps
        /// everything before its first colon and appends the quoted new value, e.g.
        /// "ShowUIType":"1" becomes "ShowUIType":"3" when changePart is "3"; string.Replace then
        /// swaps every identical piece in the whole text.
        /// </summary>
        private string ChangeShowUIType(string setting,string path,string changePart)
        {
            string newSetting = "";
            try
            {
                //修改settings.json中的业财选择外观设置
                string showUiSetting = setting.Split(',').ToList().FirstOrDefault(a=>a.Contains("ShowUIType"));
                string newShowUiSetting = showUiSetting.Split(':').ToList()[0]+":" +"\"" + changePart + "\"";
                newSetting = setting.Replace(showUiSetting, newShowUiSetting);
                File.WriteAllText(path,newSetting);

                IniManager.WriteValue(BrowserData.ExeConfigPath, "Base", "ShowUIType", changePart);
                return newSetting;
            }
            catch(Exception ex)
            {
                // Reached, for example, when no piece contains ShowUIType (showUiSetting is null);
                // neither file is written and the unchanged text is returned.
                LogManager.WriteLogEx(LOGLEVEL.ERROR,"设置业财Settings异常" + ex.Message);
                return setting;
            }
        }
        private void hszPlatform_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var curPath = ProcessUtil.GetCurExePath();
            // The file is read and written under the executable's folder.
            string curSetting = File.ReadAllText(Path.Combine(curPath,"settings.json"));
            ChangeShowUIType(curSetting,Path.Combine(curPath,"settings.json"),"1");
            ProcessUtil.Kill("Browser.Robot.exe");
            // Hide keeps the window object reusable and leaves IsClosed false.
            Hide();
        }

        private void hyPlatform_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var curPath = ProcessUtil.GetCurExePath();
            string curSetting = File.ReadAllText(Path.Combine(curPath, "settings.json"));
            // Same steps as the other panel, with value "3".
            ChangeShowUIType(curSetting, Path.Combine(curPath, "settings.json"), "3");
            ProcessUtil.Kill("Browser.Robot.exe");
            Hide();
        }

        /// <summary>
        /// Enter tints light blue; the matching leave handler restores the grey background.
        /// </summary>
        private void hszPlatform_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hszPlatform.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E6F7FF"));
            
        }

        private void hszPlatform_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hszPlatform.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F5F5"));
        }

        private void hyPlatform_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hyPlatform.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E6F7FF"));

        }

        private void hyPlatform_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            hyPlatform.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F5F5F5"));
        }
    }
}
