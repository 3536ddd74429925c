using Browser.Utils.SysCommon;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Tabs
{
    /// <summary>
    /// TabContent Panel Add Content Item
    /// </summary>
    public abstract class TabContentItem : UserControl
    {
        /// <summary>
        /// Called by the owning TabContent when the page is refreshed.
        /// </summary>
        public abstract void RefreshPage();
    }
}
