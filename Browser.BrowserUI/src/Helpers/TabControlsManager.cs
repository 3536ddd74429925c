using Browser.BrowserCore;
using Browser.BrowserUI.Tabs;
using System.Windows;
using System.Windows.Input;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// 在当前浏览器窗口中新建标签页（走主窗口的 ApplicationCommands.New）
    /// </summary>
    public static class TabControlsManager
    {
        /// <summary>
        /// 以非网页标签打开 page（设置、历史记录、下载记录等）
        /// </summary>
        public static void CreateNewTab(TabContent page, string title)
        {
            ApplicationCommands.New.Execute(new OpenTabCommandParameters(page, title, "#FFF9F9F9"), BrowserData.ActiveMainWindow);
        }

        /// <summary>
        /// 新建一个空白网页标签并返回它，可在任意线程调用
        /// </summary>
        public static TabView CreateNewTabView(CysaliaBrowserType browserType)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                ApplicationCommands.New.Execute(new OpenTabCommandParameters("", "新建标签页", "#FFF9F9F9", browserType), BrowserData.ActiveMainWindow);
                return BrowserData.ActiveMainWindow.GetSelectedTabView();
            });
        }
    }
}
