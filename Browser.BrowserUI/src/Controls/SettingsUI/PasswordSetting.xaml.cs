/*
 * Hosts the password settings tab and binds it to the shared PasswordSettingViewModel instance.
 * While the control is loaded, it listens to size changes of the main window's settings page and
 * passes each one to the view model's SetSize. RefreshPage asks the same view model to reload its
 * data.
 */
using Browser.BrowserUI.AllExtensions;
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Tabs;
using Browser.Utils;
using Browser.Utils.SysCommon;
using System.Windows;
using Browser.BrowserUI.Controls.SettingsUI.PwdSetting.ViewModel;
using System.Linq;
using Browser.BrowserUI.Controls.HintUI;

namespace Browser.BrowserUI.Controls.SettingsUI
{
    /// <summary>
    /// PasswordSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordSetting : TabContentItem
    {
        public PasswordSetting()
        {
            InitializeComponent();
            // Loaded and Unloaded are paired so the SizeChanged subscription exists only while
            // this control is in the visual tree; this stops the settings page from holding on to
            // this control after it is removed.
            Loaded += PasswordSetting_Loaded;
            Unloaded += PasswordSetting_Unloaded;
        }

        /// <summary>
        /// Finds the first WindowContent in the main window's logical tree and removes the handler
        /// added on load. Removing the handler is harmless if it was never added.
        /// </summary>
        private void PasswordSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                var xwindow = window.LogicalTreeDepthFirstTraversal().OfType<WindowContent>().FirstOrDefault();
                if (xwindow != null && xwindow.SettingsPageInstance != null)
                {
                    xwindow.SettingsPageInstance.SizeChanged -= gd_SizeChanged;
                }
            }
        }

        private void PasswordSetting_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                var xwindow = window.LogicalTreeDepthFirstTraversal().OfType<WindowContent>().FirstOrDefault();
                if (xwindow != null && xwindow.SettingsPageInstance != null)
                {
                    xwindow.SettingsPageInstance.SizeChanged += gd_SizeChanged;
                }
            }
            // DataContext is set on every load, always to the same singleton, so reloading the tab
            // never creates a second view model.
            DataContext = PasswordSettingViewModel.Instance;
        }

        public override void RefreshPage()
        {
            PasswordSettingViewModel.Instance.RefreshData();
        }

        private void gd_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PasswordSettingViewModel.Instance.SetSize();
        }
    }
}
