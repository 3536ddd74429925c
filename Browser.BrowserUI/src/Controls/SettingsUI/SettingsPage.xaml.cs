/*
 * Code-behind for the browser settings page, which has a left navigation list and a panel for each
 * section. RefreshPage scans SettingsPanel for tagged panels and builds a SettingNode for each one
 * that has a title. It hides all panels, and the navigation selection then shows only the panel
 * whose Tag matches. The other handlers cover version updates, the IE engine version, autorun at
 * startup, the download folder, Internet options and switching Chrome engine versions, several of
 * which start an external update program or restart the browser.
 */
using Browser.BrowserCore.Chrome;
using Browser.BrowserCore.IE;
using Browser.BrowserUI.AllExtensions;
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Controls.HintUI;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models.SettingsUI;
using Browser.BrowserUI.Tabs;
using Browser.Utils.Proc;
using Browser.Utils.RegistryUtil;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls.SettingsUI
{
    /// <summary>
    /// SettingsPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsPage : TabContent
    {
        /// <summary>
        /// Replaced by every RefreshPage call, and also used as the DataContext, so handlers always
        /// act on the model from the latest refresh.
        /// </summary>
        private SettingsViewModel viewModel { get; set; }
        /// <summary>
        /// Stays true until the first Loaded event. IEVersion_SelectionChanged uses it to ignore
        /// selection changes raised while the constructor binds data.
        /// </summary>
        private bool isFirst = true;

        public SettingsPage()
        {
            InitializeComponent();
            // RefreshPage runs before the child setting items are registered, and before Loaded,
            // while isFirst is still true.
            RefreshPage();
            Loaded += SettingsPage_Loaded;
            AddToContentItems(scSetting);
            AddToContentItems(pwdSetting);
        }

        private void SettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            isFirst = false;
        }

        public override void RefreshPage()
        {
            viewModel = new SettingsViewModel();
            viewModel.SettingNodes = new ObservableCollection<SettingNode>();
            // A panel counts as a section only if its Tag is set. It must have at least one child,
            // because Children[0] is read. The title comes from that first child when it is a
            // TextBlock.
            List<Panel> ps = SettingsPanel.LogicalTreeDepthFirstTraversal().OfType<Panel>().Where(a => a.Tag != null).ToList();
            for (int i = 0; i < ps.Count; i++)
            {
                Panel p = ps[i];

                string tag = p?.Tag?.ToString() ?? "";
                string title = (p.Children[0] as TextBlock)?.Text;
                if (!string.IsNullOrWhiteSpace(tag) && !string.IsNullOrWhiteSpace(title))
                {

                    // Image paths are built from the tag. For example, the tag "general" gives
                    // settingNode_general.png and settingNodeSelected_general.png.
                    viewModel.SettingNodes.Add(new SettingNode
                    {
                        Tag = tag,
                        Title = title,
                        Img = "/Browser.TaxBrowser;component/Resources/settingNode_" + tag + ".png",
                        SelectedImg = "/Browser.TaxBrowser;component/Resources/settingNodeSelected_" + tag + ".png",
                        SortIndex = i
                    });
                }
                // Every tagged panel is collapsed here, even one with no title. Panels become
                // visible again only through the navigation selection.
                p.Visibility = Visibility.Collapsed;
            }

            // SortIndex is the panel's position in the traversal, so sorting keeps the tree order
            // while rebuilding the collection.
            viewModel.SettingNodes = new ObservableCollection<SettingNode>(viewModel.SettingNodes.OrderBy(a => a.SortIndex));

            DataContext = viewModel;
            leftNavigation.SelectedIndex = 0;
        }

        private void VersionCheck_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.IsNeedToUpdate == Visibility.Visible)
            {
                // The single-instance mutex is released before the updater is started. A click log
                // with code 6 is sent in both cases.
                SingleInstance.ReleaseMutex();
                AppUpgrade.RunUpdateExe(true);
            }
            else
            {
                ResultMsg.Show("已是最新版本，无需更新", 3000, MessageType.SUCCESS_MESSAGE);
            }
            StaticFunctions.WriteClickLogToServer?.Invoke(6, "检查更新");
        }

        private void IEVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isFirst)
            {
                return;
            }
            try
            {
                // The version is captured when the selection changes. Confirming the dialog sets
                // UserClose to 2 and closes the main window, and cancelling only removes the mask.
                var ver = viewModel.CurIEVersion;
                EnterpriseNoticeControl ec = new EnterpriseNoticeControl(string.Format("设置IE内核版本为：{0}，重启后生效，是否自动重启？", ver), "确定", true, true);
                ec.ClickEventHandler += (s, ea) =>
                {
                    MaskHelper.CloseMask();
                    LogManager.WriteLogEx(LOGLEVEL.INFO, string.Format("手动配置IE版本{0}后自动重启", ver));
                    BrowserData.UserClose = 2;
                    BrowserData.ActiveMainWindow.Close();
                };
                ec.CloseEventHandler += (s1, e1) =>
                {
                    MaskHelper.CloseMask();
                };
                MaskHelper.ShowMaskDialog(ec, null, 0.5);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, ex.Message + ex.StackTrace);
            }
        }

        private void StartRun_Checked(object sender, RoutedEventArgs e)
        {
            var exePath = ProcessUtil.GetCurExeFileFullName();
            // The executable's file name is used as the autorun entry name and its full path as
            // the target. Unchecking the box removes the same entry.
            RegistryUtil.SelfRunning(true, new System.IO.FileInfo(exePath).Name, exePath);
        }

        private void StartRun_Unchecked(object sender, RoutedEventArgs e)
        {
            var exePath = ProcessUtil.GetCurExeFileFullName();
            RegistryUtil.SelfRunning(false, new System.IO.FileInfo(exePath).Name, exePath);
        }

        /// <summary>
        /// 改变下载默认路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param >
        private void ChangeLocation_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = "自定义下载保存位置：";
            // The stored path changes only when the dialog returns OK with a non-empty folder.
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(fbd.SelectedPath))
            {
                viewModel.CustomDownloadPath = fbd.SelectedPath;
            }
        }

        private void InternetOpt_Click(object sender, RoutedEventArgs e)
        {
            IEUtil.IneternetOption();
        }

        /// <summary>
        /// A subscriber receives the switch-and-exit work as a callback and decides when to run it.
        /// With no subscriber, the switch runs at once.
        /// </summary>
        public event Action<Action> ChromeChanging;
        private void ChromeChange_Click(object sender, RoutedEventArgs e)
        {
            if (ChromeChanging == null)
            {
                // Any version other than 107 switches to 107. For example, version 107 gives the
                // argument "ChangeChrome 107|84", and version 84 gives "ChangeChrome 84|107". The
                // process then exits so the updater can replace the engine.
                var newCeflibVersion = DependHelper.CeflibVersion == 107 ? 84 : 107;
                var param = DependHelper.CeflibVersion + "|" + newCeflibVersion; //升级之前的版本|需要升级的版本
                var updateExe = System.IO.Path.Combine(ProcessUtil.GetCurExePath(), "Update", "Browser.Update.exe");
                ProcessUtil.StartProcess(updateExe, "ChangeChrome " + param, false, false, true);
                Environment.Exit(0);
                return;
            }

            ChromeChanging(() =>
            {
                var newCeflibVersion = DependHelper.CeflibVersion == 107 ? 84 : 107;
                var param = DependHelper.CeflibVersion + "|" + newCeflibVersion; //升级之前的版本|需要升级的版本
                var updateExe = System.IO.Path.Combine(ProcessUtil.GetCurExePath(), "Update", "Browser.Update.exe");
                ProcessUtil.StartProcess(updateExe, "ChangeChrome " + param, false, false, true);
                Environment.Exit(0);
            });
        }

        private void leftNavigation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // A null selection, as seen while the item list is being replaced, is ignored.
            var node = leftNavigation.SelectedItem as SettingNode;
            if (node == null)
            {
                return;
            }
            SettingsPanel.LogicalTreeDepthFirstTraversal().OfType<Panel>()
                .Where(a => a.Tag != null)
                .ToList()
                .ForEach(a =>
                {
                    // Tags are compared as strings, so every panel sharing the selected tag is
                    // shown and all others are collapsed.
                    if (a.Tag.ToString() == node.Tag)
                        a.Visibility = Visibility.Visible;
                    else
                        a.Visibility = Visibility.Collapsed;
                });
        }
    }
}
