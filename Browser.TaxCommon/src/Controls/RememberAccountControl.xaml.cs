using Browser.TaxCommon.Models;
using Browser.TaxCommon.Tabs;
using Browser.Utils.SysCommon;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Browser.TaxCommon.Controls
{
    /// <summary>
    /// 保存/更新密码提示：DataContext 为待保存的账号
    /// </summary>
    public partial class RememberAccountControl : UserControl
    {
        public RememberAccountControl()
        {
            InitializeComponent();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var model = DataContext as AutoAccountsModel;
                if (model != null)
                {
                    TabViewCommonEvents.RememberAccountInstance.SaveAccount(model);
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "保存密码异常：" + ex.Message + ex.StackTrace);
            }
            ClosePopup();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            var popup = Parent as Popup;
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }
    }
}
