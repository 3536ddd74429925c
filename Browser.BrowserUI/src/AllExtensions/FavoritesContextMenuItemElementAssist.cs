/*
 * Attached properties that make a WPF MenuItem open the favorites collection popup. Setting
 * IsAttachClickEvent to true subscribes a preview left-button handler. At click time the handler
 * reads IsDeleteBtn from the same item, takes the FavoritesModel from its DataContext and wraps
 * both in a CollectionControl. It then shows the popup, anchored to the first Image in the active
 * main window's content. When the popup's callback runs and the control's state is Deleted,
 * bookmarks are refreshed for that favorite's address.
 */
using Browser.BrowserUI.Controls;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Tabs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Browser.BrowserUI.AllExtensions
{
    public static class FavoritesContextMenuItemElementAssist
    {
        /// <summary>
        /// 侦测物件是否已依附滑鼠左键事件
        /// </summary>
        public static readonly DependencyProperty IsAttachClickEventProperty =
           DependencyProperty.RegisterAttached(
           "IsAttachClickEvent",
           typeof(bool),
           typeof(FavoritesContextMenuItemElementAssist),
           new PropertyMetadata(
                false, IsAttachClickEventPropertyChangedCallback));
        public static bool GetIsAttachClickEvent(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAttachClickEventProperty);
        }
        public static void SetIsAttachClickEvent(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAttachClickEventProperty, value);
        }
        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice does not
        /// subscribe the handler twice. Targets that are not MenuItems are ignored.
        /// </summary>
        private static void IsAttachClickEventPropertyChangedCallback(
             DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as MenuItem;
            if (control != null)
            {
                if ((bool)e.NewValue)
                    control.PreviewMouseLeftButtonDown += Item_PreviewMouseLeftButtonDown;
                else
                    control.PreviewMouseLeftButtonDown -= Item_PreviewMouseLeftButtonDown;
            }
        }
        private static void Item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                bool isDelete = GetIsDeleteBtn(menuItem);
                var c = (menuItem).VisualTreeAncestory().OfType<Menu>().FirstOrDefault();
                var currentModel = menuItem.DataContext as FavoritesModel;
                // Items bound to something other than a FavoritesModel, or to one whose id is 0,
                // open no popup. The event is never marked handled, on this path or the popup
                // path.
                if (currentModel == null || currentModel.id == 0) return;
                CollectionControl collectionControl = new CollectionControl(currentModel, isDelete);
                WindowContent content = BrowserData.ActiveMainWindow.Content as WindowContent;
                Point point = new Point();

                //注意是相对屏幕
                var img = content.VisualTreeDepthFirstTraversal().OfType<Image>().FirstOrDefault();
                if (img != null)
                {
                    point = img.PointToScreen(new Point(0, 0));
                }
                // The control's state is read when the callback is invoked, not when the popup
                // opens. Any state other than Deleted leaves the bookmarks as they are.
                Action callback = new Action(() =>
                {
                    if (collectionControl.State == CollecttionControlState.Deleted)
                    {
                        TabNavButtonsModel.ReFreshBookMark(false, currentModel.address);
                    }
                });
                TabNavButtonsModel.ShowCollectionPopup(callback, collectionControl, -30, 50, img);
            }
        }

        /// <summary>
        /// 侦测物件是否是删除按钮
        /// </summary>
        public static readonly DependencyProperty IsDeleteBtnProperty =
            DependencyProperty.RegisterAttached(
            "IsDeleteBtn",
            typeof(bool),
            typeof(FavoritesContextMenuItemElementAssist),
            new PropertyMetadata(
                 false));
        public static bool GetIsDeleteBtn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsDeleteBtnProperty);
        }
        public static void SetIsDeleteBtn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDeleteBtnProperty, value);
        }
    }
}
