/*
 * Code-behind for a favorites panel whose view model loads the stored favorites record in the
 * constructor and becomes the DataContext. Selecting a tree node fills the model's DetailItems
 * with that node's children. Mouse presses on the list either expand a folder or open a link in a
 * new tab. Presses are resolved by hit-testing and walking visual ancestors with
 * VisualTreeAncestory, so buttons inside a list item can be told apart from the item itself. The
 * edit button opens a rename dialog for folders and writes a changed title to the favorites table.
 */
using Browser.BrowserCore;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// FavoritesControl.xaml 的交互逻辑
    /// </summary>
    public partial class FavoritesControl : UserControl
    {
        private bool isFirst = true;

        public FavoritesControl()
        {
            InitializeComponent();

            FavoritesControlModel model = new FavoritesControlModel();
            model.LoadFavoritesRecord();
            DataContext = model;

            Loaded += FavoritesControl_Loaded;
        }

        private void FavoritesControl_Loaded(object sender, RoutedEventArgs e)
        {
        }



        private void favoritesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView view = sender as TreeView;
            FavoritesControlModel viewModel = DataContext as FavoritesControlModel;

            FavoritesModel selectItem = view.SelectedItem as FavoritesModel;

            // A null selection, or one that is not a FavoritesModel, leaves the previous detail
            // list in place.
            if (selectItem == null) return;

            // The same DetailItems collection is emptied and refilled with the selected node's
            // direct children only, so deeper descendants are not listed.
            viewModel.DetailItems.Clear();

            if (selectItem != null && selectItem.Childrens != null)
            {
                foreach (var index in selectItem.Childrens)
                {
                    viewModel.DetailItems.Add(index);
                }
            }
        }
        bool ListBoxItemsFilter(object obj)
        {
            FavoritesModel o = (FavoritesModel)obj;

            return true;
        }
        private void favoritesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Pre-order walk that yields the node first, then each logical child's whole subtree in
        /// turn, while OfType skips children that are not DependencyObjects, such as plain strings.
        /// </summary>
        public IEnumerable<object> LogicalTreeDepthFirstTraversal(DependencyObject node)
        {
            if (node == null)
                yield break;

            yield return node;

            foreach (var child in LogicalTreeHelper.GetChildren(node).OfType<DependencyObject>().SelectMany(depObj => LogicalTreeDepthFirstTraversal(depObj)))
                yield return child;
        }

        /// <summary>
        /// Same pre-order walk over the visual tree, with the child count read again on each loop
        /// pass.
        /// </summary>
        public IEnumerable<object> VisualTreeDepthFirstTraversal(DependencyObject node)
        {
            if (node == null)
                yield break;

            yield return node;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(node, i);

                foreach (var dp in VisualTreeDepthFirstTraversal(child))
                {
                    yield return dp;
                }
            }
        }

        // 向上遍历可视树
        public IEnumerable<DependencyObject> VisualTreeAncestory(DependencyObject dependencyObject)
        {
            // Because this is an iterator, the null check runs on the first enumeration rather
            // than when the method is called.
            if (dependencyObject == null) throw new ArgumentNullException("dependencyObject");
            // The starting element is yielded first, so a Button passed in matches
            // OfType<Button>() at once, and the walk stops after the root, whose parent is null.
            while (dependencyObject != null)
            {
                yield return dependencyObject;
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }

        //禁用Listbox键盘事件。
        private void favoritesListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Since this is the tunneling preview event, the ListBox's own key handling never sees
            // the press.
            e.Handled = true;
        }

        private void favoritesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void editBtn_Click(object sender, RoutedEventArgs e)
        {
            EmptyWindow win = new EmptyWindow();

            Button b = sender as Button;

            // The button sits inside a list item, so its nearest ListBoxItem ancestor carries the
            // FavoritesModel as DataContext.
            var lbItem = VisualTreeAncestory(b).OfType<ListBoxItem>().FirstOrDefault();

            if (lbItem != null)
            {
                FavoritesModel selectedItem = lbItem.DataContext as FavoritesModel;

                // Only folders get a rename dialog, so pressing edit on a link does nothing.
                if (selectedItem.isFolder)
                {
                    UpdateFolderControl uc = new UpdateFolderControl();
                    uc.NameTextBox.Text = selectedItem.title;
                    uc.CloseEvent += () =>
                    {
                        win.Close();
                    };
                    // The model title and the database row are updated only when the committed
                    // name differs from the current title.
                    uc.CommitEvent += (obj) =>
                    {
                        if (selectedItem.title != obj)
                        {
                            selectedItem.title = obj;
                            BrowserDbBusiness.UpdateRecordToFavoritesTable(selectedItem);
                        }
                    };
                    win.ShowDialog(uc, 608, 240);
                }
            }

        }

        private void deletedBtn_Click(object sender, RoutedEventArgs e)
        {

        }


        private void favoriteslistBoxItem_ClickHandler(object sender, RoutedEventArgs e)
        {

        }
        private void favoritesListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Hit-testing at the pointer position finds the deepest element under the mouse,
                // and ancestors are walked up from there.
                Point position = e.GetPosition(this.favoritesListBox);
                DependencyObject dpox = this.favoritesListBox.InputHitTest(position) as DependencyObject;
                if (dpox != null)
                {
                    var t = VisualTreeAncestory(dpox).OfType<Button>().FirstOrDefault();
                    if (t != null)
                    {
                        // Presses on the edit or delete buttons return early so the item is not
                        // also expanded or opened by this handler.
                        if (t.Name == "editBtn")
                        {
                            return;
                        }
                        if (t.Name == "deletedBtn")
                        {
                            return;
                        }
                    }

                    var lbItem = VisualTreeAncestory(dpox).OfType<ListBoxItem>().FirstOrDefault();

                    if (lbItem != null)
                    {
                        FavoritesModel selectedItem = lbItem.DataContext as FavoritesModel;

                        if (selectedItem != null)
                        {
                            if (selectedItem.isFolder)
                            {
                                // The folder's parent is found in AllFavorites by parentId and
                                // expanded, and if AllFavorites is null this lookup is skipped.
                                var parentModel = (this.DataContext as FavoritesControlModel).AllFavorites?.FirstOrDefault(a => a.id == selectedItem.parentId);
                                if (parentModel != null)
                                {
                                    parentModel.isExpanded = true;
                                }

                                // Marking the folder model as selected and expanded makes it the
                                // current, open node for views bound to these flags.
                                selectedItem.isSelected = true;
                                selectedItem.isExpanded = true;

                            }
                            else
                            {
                                new BrowserContainer(CysaliaBrowserType.Api, null);
                                // A link opens its address in a new tab through the New command,
                                // using the Api engine when DefaultBrowser equals "Chrome" and
                                // Webkit otherwise.
                                ApplicationCommands.New.Execute(new OpenTabCommandParameters(selectedItem.address, "新建标签页", "#FFF9F9F9", BrowserData.AppSettings.DefaultBrowser == "Chrome" ? CysaliaBrowserType.Api : CysaliaBrowserType.Webkit), this);

                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public delegate void favoriteslistBoxItem_Click(object sender, RoutedEventArgs e);
    }
}
