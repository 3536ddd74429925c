using System.Windows.Controls;

namespace Browser.TaxCommon.Controls
{
    /// <summary>
    /// 记住密码、自动填充的弹出框容器（加入主窗口的 WindowContent）
    /// </summary>
    public partial class RememberContent : UserControl
    {
        public RememberContent()
        {
            InitializeComponent();
        }
    }
}
