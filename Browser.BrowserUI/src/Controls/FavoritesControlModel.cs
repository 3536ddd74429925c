/*
 * View model for the favorites panel; it builds a folder tree from the records returned by
 * BrowserDbBusiness. LoadFavoritesRecord queries the records off the UI thread, treats those with
 * parentId 0 as top level and links the rest under their parents with SetChildren. It wraps the
 * top level in a synthetic header node with id 0, which becomes the only item in the static
 * Favorites collection. It then puts the static DefaultFavorites at the front of the folder with
 * id 1, attaching local icon paths from GetWebIcon. AddFolderCommand grows the same tree one
 * folder at a time and stores each new folder in the database.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows.Input;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.CoreModels;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// 收藏夹面板视图模型
    /// </summary>
    public class FavoritesControlModel : BaseViewModel
    {
        /// <summary>
        /// 收藏夹数据(所有收藏，包括在收藏夹栏的数据)
        /// </summary>
        public ObservableCollection<FavoritesModel> AllFavorites { get; set; } = new();

        /// <summary>
        /// 收藏夹详细数据，结构化数据(用来区别搜索内容和收藏夹栏不同场景数据)
        /// </summary>
        public ObservableCollection<FavoritesModel> DetailItems { get; set; } = new();

        /// <summary>
        /// 右键菜单新建
        /// </summary>
        public ICommand AddFolderCommand { get; }

        /// <summary>
        /// 默认宽度
        /// </summary>
        public static double DefaultWidth { get; set; } = 16;

        /// <summary>
        /// 收藏夹树(根节点为收藏夹栏)
        /// </summary>
        public static ObservableCollection<FavoritesModel> Favorites { get; set; } = new();

        /// <summary>
        /// 默认收藏项
        /// </summary>
        public static ObservableCollection<FavoritesModel> DefaultFavorites { get; set; } = new();

        public FavoritesControlModel()
        {
            // The command can always execute; it only acts when the parameter is a FavoritesModel,
            // and it expects that parent's Childrens to be non-null.
            AddFolderCommand = new DelegateCommand(obj => true, (obj) =>
            {
                var item = obj as FavoritesModel;
                if (item is null)
                {
                    return;
                }
                FavoritesModel newFolder = new FavoritesModel();
                
                // The suffix is the current second (0–59), so two folders made in the same second
                // of different minutes get the same title.
                newFolder.title = "新建文件夹_" + DateTime.Now.Second;
                newFolder.isFolder = true;
                newFolder.Childrens = new ObservableCollection<FavoritesModel>();
                newFolder.isShowExpander = false;
                // Indent grows by DefaultWidth per level, matching SetChildren's formula: under a
                // level-1 parent with splitWidth 0, the new folder gets level 2 and splitWidth 16.
                newFolder.splitWidth = item.splitWidth + DefaultWidth;
                newFolder.level = item.level + 1;
                // A folder made under the header (id 0) gets parentId 0, which LoadFavoritesRecord
                // reads back as top level.
                newFolder.parentId = item.id;
                newFolder.isCanEdit = true;
                newFolder.isSelected = true;
                item.Childrens.Add(newFolder);
               
                // The parent now has a folder child, so its expander is shown and opened to reveal
                // the new folder.
                item.isShowExpander = true;
                item.isExpanded = true;

                newFolder.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                //往数据库添加数据
                var id = BrowserDbBusiness.InsertRecordToFavoritesTable(newFolder);
                // The id is known only after the insert, so the node has id 0 while it is being
                // added to the tree.
                newFolder.id = id;
            });
        }

        private void DefaultFavorites_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 浏览器启动时先读取数据库收藏夹数据
        /// </summary>
        public async void LoadFavoritesRecord()
        {
            var allRecords = await Task.Run(() =>
            {
                var records = BrowserDbBusiness.QueryFavorites();
                //获取收藏夹栏，将其他记录挂到对应的父级下
                var child = records.Where(a => a.parentId == 0).ToList();
                // Flat list of every record, ordered by parent and then by id.
                AllFavorites =  new(records.OrderBy(a => a.parentId).ThenBy(a => a.id));
                SetChildren(child,records);
                return child;
            });
            //构造收藏夹栏(有默认收藏项)
            var headerItem = GetHeaderFolder(allRecords);
            // Favorites is replaced with a single header node rather than merged, so repeated
            // loads do not stack headers.
            Favorites.Clear();
            Favorites.Add(headerItem);
            // Runs after Favorites is filled because AddDefaultQuickNavigation looks up the
            // favorites bar inside it.
            AddDefaultQuickNavigation(DefaultFavorites?.Select(a => a.address).ToList());
        }

        /// <summary>
        /// 添加默认收藏项
        /// </summary>
        /// <param name="urls"></param>
        private async void AddDefaultQuickNavigation(List<string>? urls)
        {
            // Icon lookup touches the file system, so it runs on a worker thread; addresses with
            // no cached icon fall back to the bundled link icon.
            var icons = await Task.Run(() =>
            {
                Dictionary<string, string> webIcons = new Dictionary<string, string>();
                if (urls is not null)
                {
                    foreach (var uri in urls)
                    {
                        string icon = GetWebIcon(uri);
                        icon = string.IsNullOrWhiteSpace(icon) ? @$"pack://application:,,,/Resources/link_icon.png" : icon;
                        webIcons.Add(uri, icon);
                    }
                }
                return webIcons;
            });

            if (Favorites is not null && DefaultFavorites is not null)
            {
                // The favorites bar is the header's child with id 1; without it, the default items
                // are not added.
                ObservableCollection<FavoritesModel>? favoritesBar = Favorites.FirstOrDefault()?.Childrens?.FirstOrDefault(a => a.id == 1)?.Childrens;
                if (favoritesBar is not null)
                {
                    int j = 0;
                    foreach (var item in DefaultFavorites)
                    {
                        if (icons is not null)
                        {
                            if (icons.ContainsKey(item.address))
                            {
                                item.imageUrl = icons[item.address];
                            }
                        }
                       
                        // Inserting at a rising index keeps DefaultFavorites' order at the top of
                        // the bar: defaults [A, B] over existing [X] give [A, B, X].
                        favoritesBar.Insert(j, item);
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// 获取收藏夹栏
        /// </summary>
        /// <param name="childrens"></param>
        /// <returns></returns>
        private FavoritesModel GetHeaderFolder(List<FavoritesModel> childrens)
        {
            // Synthetic root with id 0 and level 1; it is not read from the database.
            return new FavoritesModel
            {
                isHeader = true,
                title = "收藏夹栏",
                id = 0, 
                Childrens = new(childrens),
                isSelected = true,
                isExpanded = true,
                level = 1,
            };
        }
        /// <summary>
        /// 获取网址对应的本地图标文件路径
        /// </summary>
        /// <param name="uri"></param>
        public string GetWebIcon(string uri)
        {
            // Only the host name picks the file. The Uri constructor throws on a relative or
            // malformed address.
            var host = new Uri(uri).Host;
            string icoDir = Path.Combine(BrowserData.UserDataBaseDir, "WebIcons");
            string tileImage = "";
            string imagePath = Path.Combine(icoDir, host);
            // For host h, WebIcons/h.ico is checked first, then h.png, then h.jpg. If none exists,
            // the result is an empty string.
            if (File.Exists(imagePath + ".ico"))
            {
                tileImage = imagePath + ".ico";
            }
            else if (File.Exists(imagePath + ".png"))
            {
                var imageBytes = File.ReadAllBytes(imagePath + ".png");
                tileImage = imagePath + ".png";
            }
            else if (File.Exists(imagePath + ".jpg"))
            {
                tileImage = imagePath + ".jpg";
            }

            return tileImage;
        }

        /// <summary>
        /// 设置树形文件夹的children
        /// </summary>
        /// <param name="childs"></param>
        /// <param name="allRecords"></param>
        private void SetChildren(IEnumerable<FavoritesModel> childs, IEnumerable<FavoritesModel> allRecords)
        {
            foreach (var child in childs)
            {
                // A level-1 node gets splitWidth 0 and a level-3 node gets 32.
                child.splitWidth = DefaultWidth * (child.level - 1);
                if (!child.isFolder)
                {
                    child.imageUrl = GetWebIcon(child.address);
                }
                // Each level scans every record for matching parentId, recursing depth first.
                var subChildren = allRecords.Where(a => a.parentId == child.id).ToList();
                child.Childrens = new(subChildren);
                // The expander depends only on folder children; a folder holding only links shows
                // none.
                child.isShowExpander = child.Childrens.Any(a => a.isFolder);
                SetChildren(subChildren, allRecords);
            }
        }
    }
}
