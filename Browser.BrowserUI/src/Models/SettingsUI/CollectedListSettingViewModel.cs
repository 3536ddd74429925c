/*
 * Backs the favorites settings list. LoadList reads top-level favorite records from the database,
 * and DeleteCommand removes the selected ones from the database, the bookmark state and the list.
 * A single static Instance is shared, and every list change goes through CollectedList so the
 * count follows it.
 */
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Tabs;
using Browser.CoreModels;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Browser.BrowserUI.Models.SettingsUI
{
    public class CollectedListSettingViewModel : BaseViewModel
    {
        public static CollectedListSettingViewModel Instance = new CollectedListSettingViewModel();

        private List<FavoritesModel> collectedList;
        public List<FavoritesModel> CollectedList
        {
            get { return collectedList; }
            set
            {
                collectedList = value;
                OnPropertyChanged("CollectedList");
                // Reads value.Count, so assigning null throws.
                CollectedListCount = value.Count;
            }
        }

        private int collectedListCount;
        public int CollectedListCount
        {
            get { return collectedListCount; }
            set { collectedListCount = value; OnPropertyChanged("CollectedListCount"); }
        }


        /// <summary>
        /// 删除功能
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                // A new command object is built on every read of this property.
                return new DelegateCommand()
                {
                    CommandAction = (p) =>
                    {
                        //批量删除
                        var collected = from x in collectedList where x.isSelected == true select x;
                        // E.g. with five items of which two are selected, two database deletes and
                        // two bookmark resets run, then the list is rebuilt from the three
                        // unselected items and the count becomes 3.
                        foreach (var item in collected)
                        {
                            //删除碎片收藏数据库
                            BrowserDbBusiness.DeletedRecordToFavoritesTable(item);
                            #region 重置收藏状态
                            TabNavButtonsModel.ReFreshBookMark(false, item.address);
                            #endregion
                        }

                        collected = from x in collectedList where x.isSelected == false select x;

                        CollectedList = collected.ToList();

                        CollectionControl.RefreshFavoritesRecord();
                    }
                };
            }
        }

        /// <summary>
        /// 加载列表
        /// </summary>
        public void LoadList()
        {
            // Keeps only records with parentId 0, ordered by id; this local list shadows the field
            // and reaches it through the property.
            List<FavoritesModel> collectedList = BrowserDbBusiness.QueryFavorites().Where(a => a.parentId == 0).OrderBy(a => a.id).ToList();
            collectedList.ForEach(x =>
            {
                //无效图片定位默认图
                if (string.IsNullOrWhiteSpace(x.imageUrl) || !File.Exists(x.imageUrl))
                {
                    // Blank paths and files missing on disk both fall back to the packaged default
                    // image below.
                    x.imageUrl = idex;
                }
            });
            CollectedList = collectedList;
        }


        const string idex = "pack://application:,,,/Browser.TaxBrowser;component/Resources/browser-o.png";
    }
}
