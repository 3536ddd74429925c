/*
 * Static handlers shared by browser tabs, covering navigation redirection and a save-password and
 * autofill feature. BeforeNavigate checks URL prefix lists in ModuleData.BossConfigs to adjust IE
 * silent mode and to switch a tab between IE and Chrome. The account features share one static
 * AutoFillHelper. PreRememberAccount reads typed credentials from the page into it.
 * RememberAccount compares them with the AutoAccounts table and offers a save or update popup.
 * AutoFillAccount lists the stored accounts for the page host in a popup under the focused input
 * and writes the chosen account back into the page. Both popups live in
 * CommonManager.RememberContent, which is moved into the active window, and the window deactivate
 * and mouse-up handlers close them.
 */
using System;
using System.Linq;
using System.IO;
using Browser.BrowserUI.Tabs;
using System.Windows.Controls;
using Browser.BrowserCore;
using System.Windows;
using Browser.Utils.SysCommon;
using Browser.BrowserCore.AllEventArgs;
using Browser.TaxCommon.Models;
using Browser.BrowserUI;
using static Browser.BrowserUI.Helpers.BrowserDbBusiness;
using Browser.TaxCommon.Controls.AutoFill;
using Browser.BrowserUI.AllExtensions;
using Browser.TaxCommon.Controls;
using Browser.BrowserCore.IE;
using System.Windows.Automation;
using System.Web;
using System.Windows.Threading;
using Browser.Models;

namespace Browser.TaxCommon.Tabs
{
    /// <summary>
    /// Holds no instance state: every member is static, and the account members share
    /// RememberAccountInstance and CommonManager.RememberContent.
    /// </summary>
    public class TabViewCommonEvents
    {
        /// <summary>
        /// 共用跳转覆盖事件
        /// </summary>
        /// <param name="thisView"></param>
        /// <param name="newUrl"></param>
        /// <returns></returns>
        public static bool BeforeNavigate(TabView thisView, string newUrl)
        {
            var browserType = thisView.WebViewContainer.BrowserType;
            if (thisView.WebViewContainer.BrowserControl is IEBrowserUserControl)
            {
                IEBrowserUserControl ie = thisView.WebViewContainer.BrowserControl as IEBrowserUserControl;
                // IENotSilentList has no initializer and can be null, hence the null check. Its
                // prefixes are matched against the raw URL, while the Chrome and IE redirect lists
                // below are matched against the URL-decoded form.
                if (ModuleData.BossConfigs.IENotSilentList != null && ModuleData.BossConfigs.IENotSilentList.Count(x => newUrl.StartsWith(x)) > 0)
                {
                    ie.IsSilent = false;
                }
                else if (!ie.IsSilent && ModuleData.BossConfigs.IsIESilent)
                {
                    // Silent mode is only switched on here, and only when IsIESilent is set. So a
                    // tab made non-silent by a listed URL stays that way until a later unlisted
                    // navigation while IsIESilent is true.
                    ie.IsSilent = true;
                }
                // JustChromeUrl is a comma-separated prefix list in which empty entries are
                // skipped, so "a,,b" matches URLs starting with "a" or "b". The switch happens
                // only when BrowserData.CanUseChrome is true, and returning true tells the caller
                // the tab was switched.
                if (Browser.BrowserUI.BrowserData.CanUseChrome && !ModuleData.BossConfigs.JustChromeUrl.IsEmpty() && ModuleData.BossConfigs.JustChromeUrl.Split(',').Any(x => !x.IsEmpty() && HttpUtility.UrlDecode(newUrl).StartsWith(x)))
                {
                    thisView.ChangeBrowser(false, newUrl);
                    return true;
                }
            }
            else
            {
                // Non-IE controls use the same prefix rule against JustIEUrl. Here ChangeBrowser
                // runs synchronously on the view's dispatcher through Invoke, whereas the IE
                // branch calls it directly.
                if (!ModuleData.BossConfigs.JustIEUrl.IsEmpty() && ModuleData.BossConfigs.JustIEUrl.Split(',').Any(x => !x.IsEmpty() && HttpUtility.UrlDecode(newUrl).StartsWith(x)))
                {
                    thisView.Dispatcher.Invoke(() =>
                    {
                        thisView.ChangeBrowser(false, newUrl);
                    });
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 显示遮罩 请求
        /// </summary>
        /// <param name="thisView"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool RequestBringFlag(TabView thisView, string url)
        {
            // Only URLs that begin with this exact local address and port yield true. This is a
            // plain prefix test, so any path or query after the port still matches.
            if (url.StartsWith("http://127.0.0.1:58242"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// One helper is shared by every tab and window. AutoFillAccount initializes it from event
        /// arguments, PreRememberAccount caches typed credentials into it, and RememberAccount
        /// reads its Host, Username and Password, so these calls see each other's state.
        /// </summary>
        internal static AutoFillHelper RememberAccountInstance = new AutoFillHelper();

        /// <summary>
        /// 记住密码、自动填充密码 预览密码
        /// </summary>
        /// <param name="thisView"></param>
        public static void PreRememberAccount(TabView thisView)
        {
            try
            {
                // Nothing is read while the value type is Unknow, which AutoFillAccount sets when
                // it is called with null arguments.
                if (RememberAccountInstance.CurrentValueType != ValueType.Unknow)
                {
                    // Each script defines a named function that returns an input's value. When a
                    // frame name is set, the lookup is prefixed with window.frames[name] so it
                    // runs inside that frame's document, and the name is escaped by JsText.
                    string eavaStringUser = @"function getRememberAccountUsername(){ return " + (RememberAccountInstance.FrameName.IsEmpty() ? "" : (" window.frames['" + JsText(RememberAccountInstance.FrameName) + "'].")) + "document.querySelector('input[" + RememberAccountInstance.UsernameQueryJS + "]').value; }";
                    string eavaStringPass = @"function getRememberAccountPassword(){ return " + (RememberAccountInstance.FrameName.IsEmpty() ? "" : (" window.frames['" + JsText(RememberAccountInstance.FrameName) + "'].")) + "document.querySelector('input[" + RememberAccountInstance.PasswordQueryJS + "]').value; }";
                    string userName = thisView.WebViewContainer.BaseBrowser.EavaJScript("getRememberAccountUsername", eavaStringUser)?.ToString();
                    string password = thisView.WebViewContainer.BaseBrowser.EavaJScript("getRememberAccountPassword", eavaStringPass)?.ToString();
                    // The values may be null, because the null-conditional ToString passes a
                    // missing script result through as null. Any failure while reading or caching
                    // is swallowed.
                    RememberAccountInstance.CacheAccount(userName, password);
                }
            }
            catch { }
        }

        /// <summary>
        /// Escapes a value so it can sit inside a quoted JavaScript string; no surrounding quotes
        /// are added.
        /// </summary>
        private static string JsText(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value);
        }

        /// <summary>
        /// Returns the selected tab of the active main window and makes sure the shared
        /// RememberContent is hosted in that window. It returns null when there are fewer than two
        /// main windows, when none is active, or on any exception.
        /// </summary>
        public static TabView GetForegroundWindowTabViewAndSetRememberContent()
        {
            TabView tabview = null;
            // Invoke blocks until the lambda has run on RememberContent's dispatcher, so tabview
            // is assigned before the method returns.
            CommonManager.RememberContent.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        var lst = Application.Current.Windows.Cast<Window>().Where(a => a is MainWindow).Select(a => a as MainWindow).ToList();
                        if (lst.Count > 1)
                        {
                            var mainWindow = lst.FirstOrDefault(a => a.IsActive);
                            if (mainWindow != null)
                            {
                                var tabView = mainWindow.GetSelectedTabView();
                                tabview = tabView;
                                var fgContent = mainWindow.Content as WindowContent;
                                if (fgContent != null && tabView != null)
                                {
                                    // Searches the active window's visual tree depth-first and
                                    // takes the first RememberContent it finds.
                                    var rce = fgContent.VisualTreeDepthFirstTraversal().OfType<RememberContent>().FirstOrDefault();
                                    if (rce == null)
                                    {
                                        // When this window has no host yet, a fresh instance
                                        // becomes the shared one and is added here. Instances in
                                        // other windows are left in place.
                                        CommonManager.RememberContent = new RememberContent();
                                        fgContent.AddContentChild(CommonManager.RememberContent);
                                    }
                                    else
                                    {
                                        // When the window hosts a RememberContent that is not the
                                        // shared one, it is replaced by a new shared instance. Any
                                        // RememberContent found in the other windows is then
                                        // removed.
                                        if (!rce.Equals(CommonManager.RememberContent))
                                        {
                                            CommonManager.RememberContent = new RememberContent();
                                            fgContent.RemoveContentChild(rce);
                                            fgContent.AddContentChild(CommonManager.RememberContent);
                                            rce = CommonManager.RememberContent;
                                            lst.ForEach(a =>
                                            {
                                                var otherFgContent = a.Content as WindowContent;
                                                if (otherFgContent != null && !otherFgContent.Equals(fgContent))
                                                {
                                                    var rceItem = otherFgContent.VisualTreeDepthFirstTraversal().OfType<RememberContent>().FirstOrDefault();
                                                    if (rceItem != null)
                                                    {
                                                        otherFgContent.RemoveContentChild(rceItem);
                                                    }
                                                }
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            return tabview;
        }

        /// <summary>
        /// 自动填充账户
        /// </summary>
        /// <param name="thisView"></param>
        /// <param name="e"></param>
        public static void AutoFillAccount(TabView thisView, AutoFillAccount_EventArgs e)
        {
            TabView realTabView = null;
            MainWindow mw = null;
            try
            {
                mw = BrowserData.ActiveMainWindow;
                if (e != null)
                {
                    // The active window's selected tab is used when that lookup returns one, and
                    // thisView otherwise. So the scripts below may run in a tab other than the one
                    // that raised the event.
                    realTabView = GetForegroundWindowTabViewAndSetRememberContent();
                    if (realTabView != null && !realTabView.Equals(thisView))
                    {
                        realTabView = realTabView;
                    }
                    else
                    {
                        realTabView = thisView;
                    }
                    RememberAccountInstance.InitAutoFill(e);
                    // Both scripts target the password input when NodeType is "password" and the
                    // username input otherwise. They return one edge of that input's bounding
                    // rectangle in its own document's viewport coordinates.
                    string eavaStringleft = @"function getAutoFillAccountleft(){ return " + (e.FrameName.IsEmpty() ? "" : (" window.frames['" + JsText(e.FrameName) + "'].")) + "document.querySelector('input[" + JsText(e.NodeType == "password" ? e.PasswordQuery : e.UsernameQuery) + "]').getBoundingClientRect().left; }";
                    string eavaStringBottom = @"function getAutoFillAccountbottom(){ return " + (e.FrameName.IsEmpty() ? "" : (" window.frames['" + JsText(e.FrameName) + "'].")) + "document.querySelector('input[" + JsText(e.NodeType == "password" ? e.PasswordQuery : e.UsernameQuery) + "]').getBoundingClientRect().bottom; }";
                    
                    string nodeleftStr = realTabView.WebViewContainer.BaseBrowser.EavaJScript("getAutoFillAccountleft", eavaStringleft)?.ToString();
                    // An empty result ends the call without opening or closing any popup. A
                    // non-numeric result throws and is swallowed by the outer catch.
                    if (nodeleftStr.IsEmpty()) return;
                    double nodeleft = double.Parse(nodeleftStr);
                    
                    string nodebottomStr = realTabView.WebViewContainer.BaseBrowser.EavaJScript("getAutoFillAccountbottom", eavaStringBottom)?.ToString();
                    if (nodebottomStr.IsEmpty()) return;
                    double nodebottom = double.Parse(nodebottomStr);
                    

                    // For an input inside a named iframe, the iframe's left and top are added to
                    // the coordinates. For example, an input at left 30, bottom 120, in a frame at
                    // left 10, top 200, ends up at 40 and 320.
                    if (!string.IsNullOrWhiteSpace(e.FrameName)) //iframe frameName
                    {
                        string frameLeftJs = @"function getFrameleft(){ return document.querySelector('iframe[name="+JsText(e.FrameName)+@"]').getBoundingClientRect().left; }";
                        string frameTopJs = @"function getFrametop(){ return document.querySelector('iframe[name=" + JsText(e.FrameName) + @"]').getBoundingClientRect().top; }";
                        nodeleft = nodeleft + double.Parse(realTabView.WebViewContainer.BaseBrowser.EavaJScript("getFrameleft", frameLeftJs).ToString());
                        nodebottom = nodebottom + double.Parse(realTabView.WebViewContainer.BaseBrowser.EavaJScript("getFrametop", frameTopJs).ToString());
                    }

                    // Accounts are matched by exact Host, with single quotes doubled inside the
                    // SQL literal, so a host o'x becomes 'o''x'. A null host is treated as empty.
                    var r1 = BrowserDb.QuerySqlString<AutoAccountsModel>("select * from AutoAccounts where Host = '" + (e.Host ?? "").Replace("'", "''") + "'");

                    // When no account is stored for the host, no popup is shown and the call ends.
                    if (r1.Count > 0)
                    {
                        // The popup work is queued at Background priority on the window's
                        // dispatcher, so it runs after this method returns.
                        mw.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            CommonManager.RememberContent.AutoFillpp.AutoFilllv.ItemsSource = r1;
                            CommonManager.RememberContent.AutoFillPopup.HorizontalOffset = nodeleft;

                            // The vertical offset starts at bottom + 41, then adds 36 if the tab
                            // navigation bar is visible, adds 36 more if the tab menu is visible,
                            // and subtracts 4 if the window is maximized. For example, bottom 200
                            // with both bars in a maximized window gives 309.
                            CommonManager.RememberContent.AutoFillPopup.VerticalOffset = nodebottom + 41;

                            if (realTabView.GetTabNav().Visibility == Visibility.Visible)
                            {
                                CommonManager.RememberContent.AutoFillPopup.VerticalOffset += 36;
                            }

                            if (mw.GetTabMenu().Visibility == Visibility.Visible)
                            {
                                CommonManager.RememberContent.AutoFillPopup.VerticalOffset += 36;
                            }
                            if (BrowserData.ActiveMainWindow.WindowState == WindowState.Maximized)
                            {
                                CommonManager.RememberContent.AutoFillPopup.VerticalOffset -= 4;
                            }
                            // Picking an account writes its username and password into the page
                            // inputs as JavaScript-escaped single-quoted literals. Any failure is
                            // swallowed.
                            SelectionChangedEventHandler onAccountSelected = (s, arg) =>
                            {
                                try
                                {
                                    if (arg.AddedItems.Count > 0)
                                    {
                                        var model = arg.AddedItems[0] as AutoAccountsModel;
                                        if (model != null)
                                        {
                                            // After setting each value, the script dispatches an
                                            // 'input' event and then a 'blur' event on the
                                            // element, so page listeners for those events see the
                                            // filled value.
                                            string eavaStringUser2 = @"function setAutoFillAccountUsername(){ var userElement = " + (e.FrameName.IsEmpty() ? "" : (" window.frames['" + JsText(e.FrameName) + "'].")) + "document.querySelector('input[" + JsText(e.UsernameQuery) + "]');userElement.value = '" + HttpUtility.JavaScriptStringEncode(model.Username) + @"';
    var event1 = document.createEvent('HTMLEvents');event1.initEvent('input', false, true);userElement.dispatchEvent(event1);var event2 = document.createEvent('HTMLEvents');event2.initEvent('blur', false, true);userElement.dispatchEvent(event2);  }";
                                            string eavaStringPass2 = @"function setAutoFillAccountPassword(){ var passwordElement = " + (e.FrameName.IsEmpty() ? "" : (" window.frames['" + JsText(e.FrameName) + "'].")) + "document.querySelector('input[" + JsText(e.PasswordQuery) + "]');passwordElement.value = '" + HttpUtility.JavaScriptStringEncode(model.Password) + @"'; 
    var event1 = document.createEvent('HTMLEvents');event1.initEvent('input', false, true);passwordElement.dispatchEvent(event1);var event2 = document.createEvent('HTMLEvents');event2.initEvent('blur', false, true);passwordElement.dispatchEvent(event2); }";
                                            realTabView.WebViewContainer.BaseBrowser.EavaJScript("setAutoFillAccountUsername", eavaStringUser2);
                                            realTabView.WebViewContainer.BaseBrowser.EavaJScript("setAutoFillAccountPassword", eavaStringPass2);
                                        }
                                    }
                                }
                                catch { }
                            };
                            // The selection handler is removed when the popup closes. This stops
                            // it from firing alongside the handler a later AutoFillAccount call
                            // adds, which is bound to that call's own arguments.
                            EventHandler onAutoFillPopupClosed = (s, arg) =>
                            {
                                CommonManager.RememberContent.AutoFillpp.AutoFilllv.SelectionChanged -= onAccountSelected;
                            };
                            CommonManager.RememberContent.AutoFillPopup.Closed += onAutoFillPopupClosed;
                            CommonManager.RememberContent.AutoFillpp.AutoFilllv.SelectionChanged += onAccountSelected;
                            CommonManager.RememberContent.AutoFillPopup.IsOpen = true;
                            // The injected script adds a one-shot scroll listener. On the first
                            // scroll it POSTs a JSON body with TypeCode 1 and a task name to the
                            // local /Tax/ProcessCall endpoint on BrowserData.AppSettings.Port,
                            // then removes itself.
                            string eavaPageScroll = @"function PageScroll(){
                            console.log('scroll');
                            var onScroll = function() {
                            var httpRequest = new XMLHttpRequest();
                            var url = 'http://127.0.0.1:" + BrowserData.AppSettings.Port.ToString() + @"/Tax/ProcessCall';
                            httpRequest.open('POST', url, true);
                            httpRequest.setRequestHeader('Content-Type', 'application/json;charset=UTF-8');
                            httpRequest.send(JSON.stringify({ TypeCode:1,TaskName:'关闭密码自动填充框'}));
                            window.removeEventListener('scroll', onScroll);};
                            window.addEventListener('scroll',onScroll);}";
                            realTabView.WebViewContainer.BaseBrowser.EavaJScript("PageScroll", eavaPageScroll);
                            // A one-shot blur listener is added only if the targeted input has
                            // focus. 200 ms after blur it sends the same local request, unless
                            // focus has moved to the username or password input, so moving between
                            // the two fields sends nothing.
                            string eavaInputBlur = @"function InputBlur(){
                            console.log('blur');
                            var onBlur = function() {

                            setTimeout(() => {
                                if(document.activeElement == document.querySelector('input[" + JsText(e.UsernameQuery)+ @"]') ||document.activeElement ==document.querySelector('input[" + JsText(e.PasswordQuery) + @"]') )return;
                                var httpRequest = new XMLHttpRequest();
                                var url = 'http://127.0.0.1:" + BrowserData.AppSettings.Port.ToString() + @"/Tax/ProcessCall';
                                httpRequest.open('POST', url, true);
                                httpRequest.setRequestHeader('Content-Type', 'application/json;charset=UTF-8');
                                httpRequest.send(JSON.stringify({ TypeCode:1,TaskName:'关闭密码自动填充框'}));
                                console.log('blur关闭');
                            }, 200); document.querySelector('input[" +  JsText(e.NodeType == "password" ? e.PasswordQuery : e.UsernameQuery)+ @"]').removeEventListener('blur', onBlur);};var element = document.querySelector('input[" + JsText(e.NodeType == "password" ? e.PasswordQuery : e.UsernameQuery) + @"]');
                             if (element == document.activeElement) {element.addEventListener('blur',onBlur);}}";
                            realTabView.WebViewContainer.BaseBrowser.EavaJScript("InputBlur", eavaInputBlur);
                        }));
                    }
                }
                else
                {
                    // Null arguments reset the shared value type to Unknow, which stops
                    // PreRememberAccount from reading credentials, and close the autofill popup.
                    RememberAccountInstance.CurrentValueType = ValueType.Unknow;
                    mw.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        CommonManager.RememberContent.AutoFillPopup.IsOpen = false;
                    }));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 记住密码
        /// </summary>
        /// <param name="thisView"></param>
        /// <param name="e"></param>
        public static void RememberAccount(TabView thisView, RememberAccount_EventArgs e)
        {
            MainWindow mw = null;
            try
            {
                mw = BrowserData.ActiveMainWindow;
                if (e != null)
                {
                    // Credentials come from the shared helper, not from e. An empty username ends
                    // the call without changing any popup.
                    var vUsername = RememberAccountInstance.Username;
                    var vPassword = RememberAccountInstance.Password;
                    if (!StringEx.IsEmpty(vUsername))
                    {
                        var r2 = BrowserDb.QuerySqlString<AutoAccountsModel>("select * from AutoAccounts where Host = '" + (RememberAccountInstance.Host ?? "").Replace("'", "''") + "' and Username = '" + (RememberAccountInstance.Username ?? "").Replace("'", "''") + "'");
                        // No stored row for this host and username means a new save, and a
                        // differing password on the first matching row means an update. An
                        // identical password returns without showing a popup.
                        if (r2.Count == 0)
                        {
                            RememberAccountInstance.IsUpdate = false;
                        }
                        else if (r2.FirstOrDefault().Password != vPassword.ToString())
                        {
                            RememberAccountInstance.IsUpdate = true;
                        }
                        else
                        {
                            return;
                        }
                        mw.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            // DataContext is cleared first and then set to a new AutoAccountsModel
                            // built from the helper's values and the tab details gathered below.
                            CommonManager.RememberContent.RememberAccountpp.DataContext = null;
                            string title = "";
                            string imgUrl = "";
                            string fullUrl = "";
                            try
                            {
                                // Any failure in the title, address or icon lookup is swallowed
                                // and leaves empty defaults, so the popup still opens.
                                title = thisView.Title;
                                fullUrl = thisView?.BaseBrowser?.LocationURL ?? "";
                                var fgTabCtrl = (Window.GetWindow(thisView) as MainWindow).GetSelectedTabHeader();
                                if (fgTabCtrl != null && !string.IsNullOrWhiteSpace(fgTabCtrl.CurrentFavIconUrl))
                                {
                                    string tmpurl = fgTabCtrl.CurrentFavIconUrl;
                                    // The icon file name is the icon host plus the last four
                                    // characters of the URL with its query removed. For example,
                                    // an icon ending in "favicon.ico" on host h gives "h.ico"
                                    // under WebIcons, and imgUrl stays empty if that file is
                                    // absent.
                                    if (tmpurl.Contains("?")) tmpurl = tmpurl.Substring(0, tmpurl.IndexOf('?'));
                                    var tmpdir = Path.Combine(BrowserData.UserDataBaseDir, "WebIcons");
                                    tmpdir = Path.Combine(tmpdir, new Uri(tmpurl).Host + tmpurl.Trim().Substring(tmpurl.Length - 4));
                                    if (File.Exists(tmpdir)) imgUrl = tmpdir;
                                }
                            }
                            catch (Exception) { }
                            CommonManager.RememberContent.RememberAccountpp.DataContext = new AutoAccountsModel() { Host = RememberAccountInstance.Host, Username = RememberAccountInstance.Username, Password = RememberAccountInstance.Password, Title = title, ImgUrl = imgUrl, Address = fullUrl };
                            CommonManager.RememberContent.RememberAccountpp.lb.Content= RememberAccountInstance.IsUpdate ? "更新密码" : "保存密码";
                            // The popup is placed at ActualWidth minus 420 horizontally and at 86
                            // vertically, so a window 1280 wide gives 860.
                            CommonManager.RememberContent.RememberAccountPopup.HorizontalOffset = mw.ActualWidth - 420;

                            CommonManager.RememberContent.RememberAccountPopup.VerticalOffset = 86;
                            CommonManager.RememberContent.RememberAccountPopup.IsOpen = true;

                        }));
                    }
                }
                else
                {
                    mw.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        CommonManager.RememberContent.RememberAccountPopup.IsOpen = false;
                    }));
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// 主界面失焦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void MainGrid_Deactivated(object sender, EventArgs e)
        {
            // Losing activation hides both popups, while a mouse-up hides only the autofill list
            // and leaves an open save popup in place.
            CommonManager.RememberContent.AutoFillPopup.IsOpen = false;
            CommonManager.RememberContent.RememberAccountPopup.IsOpen = false;
        }

        /// <summary>
        /// 鼠标释放，点击浏览器也需要隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void MainGrid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CommonManager.RememberContent.AutoFillPopup.IsOpen = false;
        }

    }
}
