/*
 * Shows a toolbar strip holding a favorites dropdown menu followed by quick-link buttons, and
 * opens a new tab when a quick link is clicked. The constructor puts the favorites menu into the
 * dock panel first; it fills in later, once the top-level favorites have been read from the
 * database in the background into the shared TabNavButtonsModel.Favorites collection. Each
 * quick-link button keeps its URL in Tag. On load, each button reads a cached site icon for the
 * URL's host from disk on a worker thread and writes it into the button template. CheckCollection
 * matches an address against stored favorites and against the quick-link hosts.
 */
using Browser.BrowserUI.AllExtensions;
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserCore;
using Browser.Utils;
using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Windows.Input;

namespace Browser.BrowserUI.Tabs
{
    /// <summary>
    /// TabMenu.xaml 的交互逻辑
    /// </summary>
    public partial class TabMenu : ExtensibleUserControl
    {
        /// <summary>
        /// 点击常用链接[按钮]时执行的事件
        /// </summary>
        public Action<string> FastClickEnd;
        /// <summary>
        /// Optional chooser of the browser engine for a quick-link URL; when it is null,
        /// BtnFast_Click uses the DefaultBrowser setting instead.
        /// </summary>
        public Func<string, CysaliaBrowserType> GetBrowserType;
        public TabMenu()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it needs the XAML resources, and before any
            // AddFastLink call so the favorites menu is the first child of the dock panel.
            AddCollectionButton();
        }

        /// <summary>
        /// Appends the caller's control to the OptBtns panel; controls appear in the order they are
        /// added.
        /// </summary>
        public void AddOptBtns(UserControl control)
        {
            this.OptBtns.Children.Add(control);
        }

        /// <summary>
        /// 添加快捷链接
        /// </summary>
        /// <param name="name">显示名称</param>
        /// <param name="link">对应链接</param>
        /// <param name="btnStyle">样式</param>
        public void AddFastLink(string name, string link, string btnStyle = null, bool loadIcon = true, string tip = null, RoutedEventHandler btnClick = null)
        {
            // The link is stored in Tag, where BtnFast_Click, Button_Loaded, DefaultFavoriteLink
            // and CheckCollection all read it. Icon lookup and host matching therefore need it to
            // parse as an absolute URI.
            Button btn = new Button();
            btn.Content = name;
            btn.Height = 28;
            // A null btnStyle falls back to FavoriteButtonStyle; FindResource throws if the key is
            // not found in the resource lookup.
            btn.Style = this.FindResource(btnStyle ?? "FavoriteButtonStyle") as Style;
            btn.Foreground = new SolidColorBrush(Color.FromArgb(255, 34, 34, 34));
            btn.Tag = link;
            // A supplied btnClick replaces the default tab-opening handler rather than running
            // alongside it, so FastClickEnd is not raised for such buttons.
            btn.Click += btnClick ?? new RoutedEventHandler(BtnFast_Click);
            if (loadIcon)
            {
                btn.Loaded += Button_Loaded;
            }
            if (!StringEx.IsEmpty(tip))
            {
                btn.ToolTip = tip;
            }
            else if (!StringEx.IsEmpty(name) && !StringEx.IsEmpty(link))
            {
                btn.ToolTip = name + "\r\n" + link;
            }
            else
            {
                btn.ToolTip = link;
            }
            this.dockPanelFavoriteLink.Children.Add(btn);
        }


        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                var idx = dockPanelFavoriteLink.Children.IndexOf(btn);
                // A relative or empty link makes the Uri constructor throw; the outer catch
                // swallows it, and the button simply gets no icon.
                var uri = new Uri(btn.Tag.ToString());
                var host = uri.Host;
                // Decodes only the first frame of the image. OnLoad caching reads the whole stream
                // at once, which lets the MemoryStream be disposed straight away. The icon is then
                // handed to the button's dispatcher because this runs on the worker thread.
                void _show(byte[] bytes)
                {
                    if (bytes == null || bytes.Length == 0)
                    {
                        return;
                    }
                    using (var ms = new MemoryStream(bytes))
                    {
                        BitmapDecoder bmpDec = BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                        ImageSource icon = bmpDec.Frames[0];
                        btn.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate
                        {
                            try
                            {
                                VisualTreeHelper.GetChildrenCount(btn);
                                // Relies on the button template having a Grid as its root, with an
                                // Image as its second child; any other template throws here and
                                // the empty catch leaves the button without an icon.
                                var c0 = VisualTreeHelper.GetChild(btn, 0) as Grid;
                                ((c0.Children[1]) as Image).Source = icon;
                            }
                            catch
                            {

                            }
                        });
                    }

                }
                Task.Run(() =>
                {
                    try
                    {
                        var dir = Path.Combine(BrowserData.UserDataBaseDir, "WebIcons");
                        byte[] data = null;
                        var path = Path.Combine(dir, host);
                        if (File.Exists(path + ".ico"))
                        {
                            data = File.ReadAllBytes(path + ".ico");
                        }
                        else if (File.Exists(path + ".png"))
                        {
                            data = File.ReadAllBytes(path + ".png");
                        }
                        else if (File.Exists(path + ".jpg"))
                        {
                            data = File.ReadAllBytes(path + ".jpg");
                        }
                        // If no file matched, data is still null and _show returns without
                        // changing the button.
                        _show(data);
                    }
                    catch { }
                });
            }
            catch { }
        }
        /// <summary>
        /// 添加收藏链接按钮
        /// </summary>
        public void AddCollectionButton()
        {
            Menu collectionmenu = new Menu();
            collectionmenu.Background = Brushes.Transparent;
            collectionmenu.Height = 28;
            collectionmenu.ItemContainerStyle = this.FindResource("CollectionMenuItem") as Style;
            collectionmenu.ItemTemplate = this.FindResource("MenuItemHierarchicalDataTemplate") as HierarchicalDataTemplate;

            dockPanelFavoriteLink.Children.Add(collectionmenu);
            // LoadFavoritesRecord is async void, so this returns before the query finishes and the
            // menu items appear later.
            LoadFavoritesRecord(collectionmenu);

            // Marks the menu as empty on each mouse-up when no favorites are loaded; nothing here
            // sets the flag back to false.
            collectionmenu.PreviewMouseUp += (s, e) =>
             {
                 if (TabNavButtonsModel.Favorites.Count == 0)
                     FavoritesMenuItemElementAssist.SetIsNoItem(collectionmenu, true);
             };
        }

        /// <summary>
        /// 加载收藏夹记录
        /// </summary>
        /// <param name="menu">收藏夹菜单</param>
        public async void LoadFavoritesRecord(Menu menu)
        {
            var result = await Task.Run(() =>
            {
                // Keeps only root-level favorites (parentId 0), ordered by id; nested entries are
                // reached through the menu's hierarchical template.
                return BrowserDbBusiness.QueryFavorites().Where(a => a.parentId == 0).OrderBy(a => a.id).ToList();
            });

            // Runs after the await, back on the calling UI thread, so the shared collection bound
            // to the menu is changed on the dispatcher thread.
            TabNavButtonsModel.Favorites.Clear();

            result.ForEach(a =>
            {
                a.isHasIcon = TabNavButtonsModel.CheckHasIcon(a.imageUrl);
                TabNavButtonsModel.Favorites.Add(a);
            });

            // Wraps the favorites under one header node at level 1. Its Childrens is given the
            // shared Favorites collection, so the menu has a single top item, and that item
            // expands to the favorites.
            FavoritesModel model = new FavoritesModel();
            model.title = "收藏夹";
            model.isHeader = true;
            model.level = 1;
            model.Childrens = TabNavButtonsModel.Favorites;

            ObservableCollection<FavoritesModel> list = new ObservableCollection<FavoritesModel>();
            list.Add(model);

            menu.ItemsSource = list;
        }

        /// <summary>
        /// 清除所有快捷链接
        /// </summary>
        public void ClearFastLink()
        {
            // Removes every child, including the favorites menu added by the constructor;
            // AddCollectionButton would have to be called again to restore it.
            this.dockPanelFavoriteLink.Children.Clear();
        }

        /// <summary>
        /// 快捷链接点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnFast_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string urlStr = btn.Tag.ToString();

            CysaliaBrowserType browserType;
            if (GetBrowserType == null)
            {
                // Without a chooser, Chrome is used only when the setting is exactly "Chrome"; any
                // other value, including null, gives IE.
                browserType = BrowserData.AppSettings.DefaultBrowser == "Chrome" ? CysaliaBrowserType.Chrome : CysaliaBrowserType.IE;
            }
            else
            {
                browserType = GetBrowserType(urlStr);
            }
            // Opens the tab through the routed New command raised from this control. An ancestor
            // that handles the command receives the URL, the tab title, a background color string
            // and the engine.
            ApplicationCommands.New.Execute(new OpenTabCommandParameters(urlStr, "新建标签页", "#FFF9F9F9", browserType), this);
            // Passes the button's caption, not its URL, to FastClickEnd.
            FastClickEnd?.Invoke(btn.Content.ToString());
        }
        /// <summary>
        /// 点击收藏夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCollection_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the Tag of each Button child in panel order; the favorites Menu is skipped by
        /// OfType, and an empty panel yields an empty list.
        /// </summary>
        public List<string> DefaultFavoriteLink
        {
            get
            {
                if (dockPanelFavoriteLink.Children == null || dockPanelFavoriteLink.Children.Count == 0)
                    return new List<string>();
                var btns = dockPanelFavoriteLink.Children.OfType<Button>().ToList();
                if (btns.Count == 0)
                {
                    return new List<string>();
                }
                return btns.Select(a => a.Tag.ToString()).ToList();
            }
        }

        public bool CheckCollection(string baseurl)
        {
            try
            {
                foreach (var d in BrowserDbBusiness.QueryFavorites())
                {
                    var adrr = d.address ?? "";
                    // Split() with no arguments splits on whitespace, so ar[0] is the first
                    // whitespace-separated token of the address.
                    var ar = (adrr)?.Split();
                    if ((adrr != null && adrr.Contains(".") && !adrr.Contains(" ") && !adrr.Contains(" .") && !adrr.Contains(". ") && ar != null && !string.IsNullOrWhiteSpace(ar[0])) || (ar[0].Contains(":/") || ar[0].Contains(@":\")))
                    {
                        string tip = StringUtil.UrlDecode(d.address, Encoding.UTF8);
                        if (baseurl == tip)
                            return true;
                    }
                }
                // Only the first pass applies to text that StringUtil.IsUrl rejects; such text
                // never reaches the host comparison.
                var urlInfo = StringUtil.IsUrl(baseurl);
                if (!urlInfo)
                {
                    return false;
                }
                var newHost = new Uri(baseurl).Host;

                foreach (var tmp in DefaultFavoriteLink.Where(a => !string.IsNullOrWhiteSpace(a)))
                {

                    var ar = tmp?.Split();
                    if ((tmp != null && tmp.Contains(".") && !tmp.Contains(" ") && !tmp.Contains(" .") && !tmp.Contains(". ") || (ar[0].Contains(":/") || ar[0].Contains(@":\"))))
                    {
                        // A quick link without a scheme, such as "a.b", makes the Uri constructor
                        // throw, and the catch below then ends the whole check with false.
                        var hst = new Uri(tmp).Host;
                        if (newHost.Contains(hst))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
