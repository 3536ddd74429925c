using Browser.CoreModels;

namespace Browser.TaxCommon.Models
{
    /// <summary>
    /// 发票采集按钮实体
    /// </summary>
    public class FpcjButtonModel : BaseViewModel
    {
        public bool IsEnabledButton { get { return _IsEnabledButton; } set { _IsEnabledButton = value; OnPropertyChanged(nameof(IsEnabledButton)); } }
        bool _IsEnabledButton = true;
    }

    /// <summary>
    /// 税控登陆引导按钮实体
    /// </summary>
    public class SkLoginGuideButtonModel : BaseViewModel
    {
        public string ShowButton { get { return _ShowButton; } set { _ShowButton = value; OnPropertyChanged(nameof(ShowButton)); } }
        string _ShowButton = "Collapsed";
    }

    /// <summary>
    /// 菜单栏按钮实体
    /// </summary>
    public class MenuBarButtonModel : BaseViewModel
    {
    }

    /// <summary>
    /// 悬浮按钮窗口的视图实体
    /// </summary>
    public class HoverButtonViewModel : BaseViewModel
    {
    }

    /// <summary>
    /// 悬浮按钮内容的显示方式
    /// </summary>
    public enum ContentShowType
    {
        None,
        Click,
        MouseOver,
        MouseOverOrClick
    }
}
