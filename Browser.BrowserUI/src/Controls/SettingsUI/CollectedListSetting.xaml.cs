/*
 * Settings page listing collected items. Every instance binds to the shared
 * CollectedListSettingViewModel.Instance and reloads its list both on creation and whenever
 * RefreshPage is called.
 */
using Browser.BrowserUI.Models.SettingsUI;
using Browser.BrowserUI.Tabs;
using Browser.CoreModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Browser.BrowserUI.Controls.SettingsUI
{
    /// <summary>
    /// 收藏列表
    /// </summary>
    public partial class CollectedListSetting : TabContentItem
    {
        public CollectedListSetting()
        {
            InitializeComponent();
            // The list is loaded before the DataContext is set, so bindings see the filled data.
            CollectedListSettingViewModel.Instance.LoadList();
            this.DataContext = CollectedListSettingViewModel.Instance;
        }

        public override void RefreshPage()
        {
            CollectedListSettingViewModel.Instance.LoadList();
        }

        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // ListView derives from ListBox, so this cast also works when a ListView raises the
            // event.
            var lsv = sender as ListBox;
            // Re-raises the wheel input on the list box as a bubbling MouseWheel event with the
            // same delta.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            lsv.RaiseEvent(eventArg);
        }
    }
}
