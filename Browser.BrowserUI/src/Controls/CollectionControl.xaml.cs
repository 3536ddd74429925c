/*
 * Dialog for naming, renaming or removing one favorite. The constructor chooses which button row
 * is shown, and Loaded copies the current title into the text box and selects it. Each button
 * handler writes to the favorites table through BrowserDbBusiness, records the outcome in State
 * and raises CloseEvent. After a write, RefreshFavoritesRecord reloads the top-level favorites,
 * and the settings list is reloaded. Owners can read State after CloseEvent fires. If no handler
 * set it, State keeps the enum's default value, Commit.
 */
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Tabs;
using Browser.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls
{
    public enum CollecttionControlState
    {
        Commit,
        Deleted,
        Cancel,
        Closed
    }

    /// <summary>
    /// CollectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class CollectionControl : UserControl
    {
        public event Action CloseEvent;

        public TextBox CollectionTextBox { get { return txb; } }

        public CollecttionControlState State { get; private set; }
        private FavoritesModel CurrentModel { get; set; }
        /// <summary>
        /// With isDelete true, NotAddBtns replaces AddBtns, and the two rows are never visible
        /// together.
        /// </summary>
        public CollectionControl(FavoritesModel currentModel,bool isDelete = false)
        {
            InitializeComponent();
            FavoritesControlModel model = new FavoritesControlModel();
            CurrentModel = currentModel;
            Loaded += CollectionControl_Loaded;
            if (isDelete)
            {
                AddBtns.Visibility = Visibility.Hidden;
                NotAddBtns.Visibility = Visibility.Visible;
            }
            else
            {
                AddBtns.Visibility = Visibility.Visible;
                NotAddBtns.Visibility = Visibility.Hidden;
            }
        }

        private void CollectionControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A null model leaves the box without text, and focus and selection still apply.
            txb.Text = CurrentModel?.title;
            txb.Focus();
            txb.SelectAll();
        }

        /// <summary>
        /// Keeps only folders and headers. The direct cast throws InvalidCastException for any item
        /// that is not a FavoritesModel.
        /// </summary>
        private bool ComboBoxItemsFilter(object obj)
        {
            FavoritesModel v = (FavoritesModel)obj;
            return v.isFolder || v.isHeader;
        }


        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // An id of 0 means the record was never stored, so nothing is deleted and the dialog
            // only closes.
            if (CurrentModel != null && CurrentModel.id != 0)
            {
                // The record is moved to level 2 and parentId 0 and gets a fresh timestamp before
                // it is marked as deleted.
                CurrentModel.title = txb.Text;
                CurrentModel.level = 2;
                CurrentModel.parentId = 0;
                // Uses a zero-padded, 24-hour year-month-day time format, the same as the other
                // writes in this class.
                CurrentModel.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                BrowserDbBusiness.DeletedRecordToFavoritesTable(CurrentModel);
                State = CollecttionControlState.Deleted;
                RefreshFavoritesRecord();
                Models.SettingsUI.CollectedListSettingViewModel.Instance.LoadList();
            }
            CloseEvent?.Invoke();
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            State = CollecttionControlState.Closed;
            CloseEvent?.Invoke();
        }

        /// <summary>
        /// The query runs on the thread pool, and the clearing and refilling happen after the
        /// await, on the caller's context. Only records with parentId 0 are kept, ordered by id.
        /// Since the method is async void, callers cannot await it or catch its exceptions.
        /// </summary>
        public static async void RefreshFavoritesRecord()
        {
            var task = await Task.Run(() =>
            {
                return BrowserDbBusiness.QueryFavorites().Where(a => a.parentId == 0).OrderBy(a => a.id).ToList();
            });
            TabNavButtonsModel.Favorites.Clear();
            task.ForEach((a) =>
            {
                a.isHasIcon = TabNavButtonsModel.CheckHasIcon(a.imageUrl);
                TabNavButtonsModel.Favorites.Add(a);
            });
        }

        /// <summary>
        /// Empty or whitespace text does nothing and leaves the dialog open.
        /// </summary>
        private void commitBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txb.Text) && CurrentModel != null)
            {
                if (CurrentModel.id != 0)
                {
                    // If the title is unchanged, the database write and the State change are
                    // skipped, but the dialog still closes.
                    if (CurrentModel.title != txb.Text)
                    {
                        CurrentModel.title = txb.Text;
                        CurrentModel.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        BrowserDbBusiness.UpdateRecordToFavoritesTable(CurrentModel);
                        State = CollecttionControlState.Commit;
                        RefreshFavoritesRecord();
                        Models.SettingsUI.CollectedListSettingViewModel.Instance.LoadList();
                    }
                }
                else
                {
                    // A new favorite is always filed at the top level, with parentId 0 and level
                    // 2.
                    CurrentModel.title = txb.Text;
                    CurrentModel.level = 2;
                    CurrentModel.parentId = 0;
                    CurrentModel.time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    BrowserDbBusiness.InsertRecordToFavoritesTable(CurrentModel);
                    State = CollecttionControlState.Commit;
                    RefreshFavoritesRecord();
                    Models.SettingsUI.CollectedListSettingViewModel.Instance.LoadList();
                }
                CloseEvent?.Invoke();
            }
        }
    }
}
