using System.Windows;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// 蒙层窗口：半透明背景（MaskBack）盖住浏览器窗口，弹框放在 MaskContainer 中
    /// </summary>
    public partial class MaskWin : Window
    {
        public MaskWin()
        {
            InitializeComponent();
        }
    }
}
