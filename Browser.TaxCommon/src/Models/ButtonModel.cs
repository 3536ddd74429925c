/*
 * Static view models for shared button areas are created once, when ButtonModel is first used, and
 * every caller shares those same instances. GxptButtonModel keeps a run state and tip text and
 * raises OnPropertyChanged for each of them, so bound views update. SetState derives the enabled
 * flag from the run state, and ReSet returns the tip and run state to their starting values.
 */
using Browser.BrowserUI.Tabs;
using Browser.CoreModels;
using System.Web;
using System.Windows;

namespace Browser.TaxCommon.Models
{
    /// <summary>
    /// 各个按钮的View实体
    /// </summary>
    public class ButtonModel
    {

        /// <summary>
        /// 共用功能区按钮模块
        /// </summary>
        public static GxptButtonModel GxptButton { get; set; } = new GxptButtonModel();

        public static FpcjButtonModel FpcjButton { get; set; } = new FpcjButtonModel();

        /// <summary>
        /// 菜单栏按钮
        /// </summary>
        public static MenuBarButtonModel MenuBarButton { get; set; } = new MenuBarButtonModel();

        /// <summary>
        /// 税控登陆引导按钮
        /// </summary>
        public static SkLoginGuideButtonModel SkLoginGuideButton { get; set; } = new SkLoginGuideButtonModel();

    }
    /// <summary>
    /// 共用功能区特殊按钮实体
    /// </summary>
    public class GxptButtonModel : BaseViewModel
    {
        public bool IsJumpGxpt = false;

        public void ReSet()
        {
            Tip = "";
            RunState = "1";
        }

        /// <summary>
        /// Only run state "2" disables the button. Any other value enables it, including "1" or an
        /// unknown code.
        /// </summary>
        public void SetState(string runState, string tip)
        {
            RunState = runState;
            Tip = tip;
            if (RunState == "2")
            {
                IsEnabledButton = false;
            }
            else
            {
                IsEnabledButton = true;
            }
        }
        public bool IsEnabledButton { get { return _IsEnabledButton; } set { _IsEnabledButton = value; OnPropertyChanged(nameof(IsEnabledButton)); } }
        /// <summary>
        /// This is a plain auto-property without change notification. TaxMenuCommonModel.ShowFpdk
        /// copies its value here.
        /// </summary>
        public string ShowButton { get; set; }
        public string kjqj { get; set; }

        public string Tip { get { return _Tip; } set { _Tip = value; OnPropertyChanged(nameof(Tip)); } }
        public string RunState { get { return _RunState; } set { _RunState = value; OnPropertyChanged(nameof(RunState)); } }
        bool _IsEnabledButton = true;
        string _Tip = "";
        string _RunState = "1";
    }

}
