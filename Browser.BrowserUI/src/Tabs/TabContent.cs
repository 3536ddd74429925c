/*
 * Gives a tab page a right-click menu whose single refresh entry reloads the page itself and then
 * every child item registered through AddToContentItems, in the order they were added. TabParent
 * links the page to its tab view model, and CloseCurrentTab hands that model's content to the
 * active main window so it closes the matching tab.
 */
using Browser.BrowserUI.AllExtensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Browser.BrowserUI.Models;
using Dragablz;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Timers;
using Browser.Utils.PCApi;

namespace Browser.BrowserUI.Tabs
{
    /// <summary>
    /// TabContent Panel Type
    /// </summary>
    public abstract class TabContent : TabContentItem
    {
        /// <summary>
        /// Created lazily on the first AddToContentItems call, so it stays null for a page with no
        /// registered children, and RefreshPageAll then refreshes only the page itself.
        /// </summary>
        private List<TabContentItem> ContentItems { get; set; }
        public HeaderedItemViewModel TabParent;

        /// <summary>
        /// Construct TabContent
        /// </summary>
        public TabContent()
        {
            //右键菜单刷新
            this.ContextMenu = new ContextMenu();
            MenuItem item1 = new MenuItem() { Header = "刷新" };
            item1.Click += MenuRefresh_Click;
            this.ContextMenu.Items.Add(item1);
        }


        private void MenuRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshPageAll();
        }



        public void RefreshPageAll()
        {
            RefreshPage();
            if (ContentItems != null)
            {
                ContentItems.ForEach(x => x.RefreshPage());
            }
        }

        public void AddToContentItems(TabContentItem item)
        {
            if (ContentItems == null)
            {
                ContentItems = new List<TabContentItem>();
            }
            ContentItems.Add(item);
        }

        protected void CloseCurrentTab()
        {
            // TabParent must already be assigned when this runs, because the window finds the tab
            // to close through TabParent.Content.
            BrowserData.ActiveMainWindow.CloseTabsByTabContent(CloseTabType.CloseCurrentTab, TabParent.Content);
        }
    }
}
