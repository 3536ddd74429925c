// A small working replacement for Dragablz.DragablzItem: the container of one tab header in the
// header strip. X is its left edge in the strip; a press on it (or on the Thumb marked with
// IsCustomThumb inside its header) selects its tab.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Dragablz
{
    public class DragablzItem : ContentControl
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register(
            "X", typeof(double), typeof(DragablzItem), new PropertyMetadata(0.0));

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(DragablzItem), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsCustomThumbProperty = DependencyProperty.RegisterAttached(
            "IsCustomThumb", typeof(bool), typeof(DragablzItem), new PropertyMetadata(false, OnIsCustomThumbChanged));

        public static bool GetIsCustomThumb(DependencyObject element)
        {
            return (bool)element.GetValue(IsCustomThumbProperty);
        }

        public static void SetIsCustomThumb(DependencyObject element, bool value)
        {
            element.SetValue(IsCustomThumbProperty, value);
        }

        private static void OnIsCustomThumbChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Thumb thumb = d as Thumb;
            if (thumb == null)
            {
                return;
            }
            thumb.DragStarted -= CustomThumb_DragStarted;
            if ((bool)e.NewValue)
            {
                thumb.DragStarted += CustomThumb_DragStarted;
            }
        }

        private static void CustomThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            DependencyObject current = sender as DependencyObject;
            while (current != null && !(current is DragablzItem))
            {
                current = VisualTreeHelper.GetParent(current);
            }
            (current as DragablzItem)?.SelectOwnTab();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            SelectOwnTab();
            base.OnMouseLeftButtonDown(e);
        }

        private void SelectOwnTab()
        {
            DragablzItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(this) as DragablzItemsControl;
            TabablzControl owner = itemsControl?.TemplatedParent as TabablzControl;
            if (owner == null)
            {
                return;
            }
            object item = itemsControl.ItemContainerGenerator.ItemFromContainer(this);
            if (item != DependencyProperty.UnsetValue && owner.SelectedItem != item)
            {
                owner.SelectedItem = item;
            }
        }
    }
}
