using System.Windows.Controls;

namespace Browser.TaxCommon.Controls
{
    /// <summary>
    /// 自动填充弹出框：列出该站点保存的账号，选中即填入页面
    /// </summary>
    public partial class AutoFillControl : UserControl
    {
        public AutoFillControl()
        {
            InitializeComponent();
        }
    }
}
