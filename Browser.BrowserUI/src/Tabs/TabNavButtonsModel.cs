/*
 * Static helpers for the browser's tab area. They check for and build local paths of cached site
 * icons, find the selected tab in the active main window, set the bookmark button state on every
 * tab showing a given address, and open a collection popup at an offset. GetWebIcon names icon
 * files with GetAddressHost. GetSelectedTabModel and ReFreshBookMark both find the first
 * TabablzControl by a depth-first walk of the active window's WindowContent. The static
 * BookmarkButtonModel and Favorites are shared by every caller.
 */
using Microsoft.Win32;

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;

using Browser.BrowserUI.AllExtensions;
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Models;
using Browser.CoreModels;
using Browser.Utils.PCApi;
using Browser.Utils.SysCommon;

using Dragablz;

namespace Browser.BrowserUI.Tabs
{
    public class TabNavButtonsModel
    {
        #region "属性"
        /// <summary>
        /// Static, so one instance is shared by every window and tab.
        /// </summary>
        public static BookmarkButtonModel BookmarkButtonModel { get; set; } = new BookmarkButtonModel();

        /// <summary>
        /// Static collection shared across all windows.
        /// </summary>
        public static ObservableCollection<FavoritesModel> Favorites { get; set; } = new ObservableCollection<FavoritesModel>();
        #endregion

        #region "方法"
        /// <summary>
        /// 判断图片是否存在
        /// </summary>
        /// <param name="iconUrl"></param>
        /// <returns></returns>
        public static bool CheckHasIcon(string iconUrl)
        {
            try
            {
                // Null, empty or whitespace input returns false without touching the file system.
                if (string.IsNullOrWhiteSpace(iconUrl))
                {
                    return false;
                }
                return File.Exists(iconUrl);
            }
            catch (Exception ex)
            {
                // Any exception is reported as a missing icon.
                return false;
            }
        }

        /// <summary>
        /// 获取网站Icon的路径
        /// </summary>
        /// <param name="iconUrl"></param>
        /// <returns></returns>
        public static string GetWebIcon(string iconUrl)
        {
            try
            {
                // With a blank iconUrl the method returns this folder path itself, not a file
                // path.
                var iconPath = Path.Combine(BrowserData.UserDataBaseDir, "WebIcons");
                if (!string.IsNullOrWhiteSpace(iconUrl))
                {
                    var lastDotIndex = iconUrl.LastIndexOf(".");
                    if ('.' != iconUrl[iconUrl.Length - 4])
                    {
                        iconPath = Path.Combine(iconPath, TabNavButtonsModel.GetAddressHost(iconUrl) + iconUrl.Trim().Substring(lastDotIndex, 4));
                    }
                    else
                    {
                        iconPath = Path.Combine(iconPath, TabNavButtonsModel.GetAddressHost(iconUrl) + iconUrl.Trim().Substring(iconUrl.Length - 4));
                    }
                }
                return iconPath;
            }
            catch (Exception ex)
            {
                // Any exception gives an empty string, such as a URL shorter than four characters
                // or one with no dot.
                return "";
            }
        }

        /// <summary>
        /// 获取选中的Tabitem
        /// </summary>
        /// <returns></returns>
        public static HeaderedItemViewModel GetSelectedTabModel()
        {
            try
            {
                if (BrowserData.ActiveMainWindow != null)
                {
                    var dd = (BrowserData.ActiveMainWindow.Content as WindowContent).Content;
                    // Only the first TabablzControl found depth-first is used, even if the window
                    // holds several.
                    var tabControl = (BrowserData.ActiveMainWindow.Content as WindowContent).VisualTreeDepthFirstTraversal()
                                    .OfType<TabablzControl>()
                                    .FirstOrDefault();
                    // Returns null when the control has no tabs.
                    if (tabControl != null && tabControl.Items.Count > 0)
                    {
                        // The as cast gives null when the selected item is not a
                        // HeaderedItemViewModel.
                        return tabControl.SelectedItem as HeaderedItemViewModel;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any exception during the lookup yields null, as when there is no selection.
                return null;
            }
        }

        /// <summary>
        /// 刷新地址栏书签
        /// </summary>
        /// <param name="isMasked"></param>
        /// <param name="address"></param>
        public static void ReFreshBookMark(bool isMasked, string address)
        {
            // There is no try/catch here, so exceptions reach the caller.
            if (BrowserData.ActiveMainWindow != null)
            {
                var dd = (BrowserData.ActiveMainWindow.Content as WindowContent).Content;
                var tabControl = (BrowserData.ActiveMainWindow.Content as WindowContent).VisualTreeDepthFirstTraversal()
                                .OfType<TabablzControl>()
                                .FirstOrDefault();
                if (tabControl != null && tabControl.Items.Count > 0)
                {
                    // Cast throws if ItemsSource is null or holds items that are not
                    // HeaderedItemViewModel.
                    var items = tabControl.ItemsSource.Cast<HeaderedItemViewModel>().ToList();
                    if (items != null && items.Count > 0)
                    {
                        // Only tabs whose content is a TabView are checked.
                        var tabViews = items.Select(a => a.Content).OfType<TabView>().ToList();
                        if (tabViews != null && tabViews.Count > 0)
                        {
                            foreach (var tab in tabViews)
                            {
                                // Both controls are looked up by name in each tab's visual tree. A
                                // tab missing either one is skipped.
                                var addressBox = tab.VisualTreeDepthFirstTraversal()
                                    .OfType<System.Windows.Controls.TextBox>()
                                    .FirstOrDefault(a => a.Name == "AddressTextBox");
                                var bookmarkButton = tab.VisualTreeDepthFirstTraversal()
                                    .OfType<System.Windows.Controls.Button>()
                                    .FirstOrDefault(a => a.Name == "BookmarkButton");
                                // The address match is an exact, case-sensitive string comparison,
                                // so every tab showing that address is updated.
                                if (addressBox != null && bookmarkButton != null && addressBox.Text == address)
                                {
                                    if (isMasked)
                                    {
                                        // The state is stored as a string Tag, "sc" or "nsc", not
                                        // as a boolean.
                                        bookmarkButton.Tag = "sc";
                                    }
                                    else
                                    {
                                        bookmarkButton.Tag = "nsc";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取网址的Host
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static string GetAddressHost(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return "";
            }
            try
            {
                // Uri needs an absolute address. An input like "example.com/path" throws, and the
                // fallback below returns "example.com".
                return new Uri(address).Host;
            }
            catch (Exception ex)
            {
                var slashIndex = address.IndexOf("/");
                // With no slash the whole address is returned unchanged.
                return slashIndex < 0 ? address : address.Substring(0, slashIndex);
            }
        }

        /// <summary>
        /// 显示控件Popup
        /// </summary>
        /// <param name="action"></param>
        /// <param name="frameworkElement"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void ShowCollectionPopup(Action action, CollectionControl frameworkElement, double x, double y, FrameworkElement element = null)
        {
            try
            {
                Popup p = new Popup();
                // Clears the local variable that the other handlers capture, so they see null
                // after the popup closes.
                p.Closed += (c, d) =>
                {
                    p = null;
                };
                p.Opened += (s, e) =>
                {
                    // Once opened, the popup's window handle gets Win32 focus so the text box
                    // inside can then take keyboard focus.
                    var source = (HwndSource)PresentationSource.FromVisual(p.Child);

                    if (source != null)
                    {
                        User32.SetFocus(source.Handle);
                        frameworkElement.CollectionTextBox.Focus();
                    }
                };
                p.AllowsTransparency = true;
                // StaysOpen false closes the popup when the user clicks outside it.
                p.StaysOpen = false;
                p.Child = frameworkElement;
                // With no element given, the popup is placed relative to the active main window's
                // content.
                p.PlacementTarget = element == null ? BrowserData.ActiveMainWindow.Content as WindowContent : element;
                frameworkElement.Style = frameworkElement.TryFindResource("LeftShadowUserControlStyle") as Style;
                // The control's close event closes the popup first and then runs the caller's
                // action.
                frameworkElement.CloseEvent += () =>
                {
                    p.IsOpen = false;
                    action?.Invoke();
                };
                p.HorizontalOffset = x;
                p.VerticalOffset = y;

                // When the window is not maximized, the popup is shifted 20 units further right,
                // for example x = 100 gives 120.
                if (BrowserData.ActiveMainWindow != null && BrowserData.ActiveMainWindow.WindowState != WindowState.Maximized)
                {
                    p.HorizontalOffset = x + 20;
                }

                // The popup opens on the dispatcher about 100 ms after this method returns. The
                // timer stops on its first tick, so it opens only once.
                DispatcherTimer dtimer = new DispatcherTimer();
                dtimer.Interval = TimeSpan.FromMilliseconds(100);
                dtimer.Tick += (o, b) =>
                {
                    p.IsOpen = true;
                    dtimer.Stop();
                };
                dtimer.Start();
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }

    /// <summary>
    /// 书签按钮模型
    /// </summary>
    public class BookmarkButtonModel : BaseViewModel
    {
        #region "属性"
        /// <summary>
        /// Nullable, so null is a third state besides true and false.
        /// </summary>
        private bool? _isMasked;
        public bool? IsMasked
        {
            get => _isMasked;
            set
            {
                _isMasked = value;
                // Raises the notification on every set, even when the value is unchanged.
                OnPropertyChanged(nameof(IsMasked));
            }
        }
        #endregion
    }
}
