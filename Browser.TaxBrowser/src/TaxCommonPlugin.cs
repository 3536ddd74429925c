using Browser.BrowserCore.AllEventArgs;
using Browser.BrowserUI;
using Browser.BrowserUI.Tabs;
using Browser.Utils.AssemblyEx;
using Browser.Utils.SysCommon;
using System;
using System.Windows;
using System.Windows.Input;

namespace Browser.TaxBrowser
{
    /// <summary>
    /// 财税公共插件 Browser.TaxCommon.dll：按名称经 HostInstances.TaxCommonHost 载入，把它的标签页事件接到每个新标签和主窗口上
    /// </summary>
    internal static class TaxCommonPlugin
    {
        internal const string CommonManagerId = "Browser.TaxCommon.CommonManager";

        /// <summary>
        /// Browser.TaxCommon.Tabs.TabViewCommonEvents；插件未载入时为 null，标签页不接插件事件
        /// </summary>
        private static Type tabViewCommonEvents;

        /// <summary>
        /// 载入插件，创建共用的记住密码弹出框放进窗口，窗口失焦、鼠标释放时收起弹出框
        /// </summary>
        public static void JoinWindow(MainWindow window, WindowContent content)
        {
            try
            {
                var host = HostInstances.TaxCommonHost;
                var assembly = host.GetActionType(CommonManagerId).Assembly;
                var rememberContent = (UIElement)Activator.CreateInstance(assembly.GetType("Browser.TaxCommon.Controls.RememberContent"));
                host.InvokeStaticField(CommonManagerId, "RememberContent", rememberContent, true);
                content.AddContentChild(rememberContent);
                tabViewCommonEvents = assembly.GetType("Browser.TaxCommon.Tabs.TabViewCommonEvents");
                window.Deactivated += Handler<EventHandler>("MainGrid_Deactivated");
                window.MouseUp += Handler<MouseButtonEventHandler>("MainGrid_MouseUp");
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "加载财税公共插件异常：" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// 新标签接上插件的内核切换、遮罩标记、记住密码与自动填充事件
        /// </summary>
        public static void JoinTab(TabView view)
        {
            if (tabViewCommonEvents == null)
            {
                return;
            }
            view.BeforeNavigate += Handler<Func<TabView, string, bool>>("BeforeNavigate");
            view.RequestBringFlag += Handler<Func<TabView, string, bool>>("RequestBringFlag");
            view.PreRememberAccount += Handler<Action<TabView>>("PreRememberAccount");
            view.AutoFillAccount += Handler<Action<TabView, AutoFillAccount_EventArgs>>("AutoFillAccount");
            view.RememberAccount += Handler<Action<TabView, RememberAccount_EventArgs>>("RememberAccount");
        }

        private static T Handler<T>(string method) where T : class
        {
            return Delegate.CreateDelegate(typeof(T), tabViewCommonEvents, method) as T;
        }
    }
}
