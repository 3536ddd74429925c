// A small working replacement for Dragablz.DragablzItemsControl: the header strip of a
// TabablzControl. Each item gets a DragablzItem showing the item's Header; the items are laid out
// left to right, each one after the first overlapping its neighbour by 16 px.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dragablz
{
    public class DragablzItemsControl : ItemsControl
    {
        private const double ItemOverlap = 16;

        static DragablzItemsControl()
        {
            ItemsPanelTemplate panelTemplate = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DragablzItemsPanel)));
            panelTemplate.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(DragablzItemsControl), new FrameworkPropertyMetadata(panelTemplate));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DragablzItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DragablzItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            DragablzItem container = element as DragablzItem;
            HeaderedItemViewModel model = item as HeaderedItemViewModel;
            if (container != null && model != null)
            {
                // The header becomes the container's logical child, so header.Parent is this DragablzItem.
                container.DataContext = model;
                container.Content = model.Header;
            }
            else
            {
                base.PrepareContainerForItemOverride(element, item);
            }
            if (container != null && container != item)
            {
                TabablzControl owner = TemplatedParent as TabablzControl;
                container.IsSelected = owner != null && owner.SelectedItem == item;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            DragablzItem container = element as DragablzItem;
            if (container != null && container != item)
            {
                // Frees the header so that it can be shown again in another strip.
                container.Content = null;
            }
            base.ClearContainerForItemOverride(element, item);
        }

        internal class DragablzItemsPanel : Panel
        {
            protected override Size MeasureOverride(Size availableSize)
            {
                double width = 0, height = 0;
                int visible = 0;
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
                    if (child.Visibility == Visibility.Collapsed)
                    {
                        continue;
                    }
                    width += child.DesiredSize.Width;
                    height = Math.Max(height, child.DesiredSize.Height);
                    visible++;
                }
                width -= Math.Max(0, visible - 1) * ItemOverlap;
                return new Size(Math.Max(0, width), height);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                double x = 0;
                foreach (UIElement child in InternalChildren)
                {
                    if (child.Visibility == Visibility.Collapsed)
                    {
                        continue;
                    }
                    child.Arrange(new Rect(x, 0, child.DesiredSize.Width, finalSize.Height));
                    DragablzItem item = child as DragablzItem;
                    if (item != null)
                    {
                        item.X = x;
                    }
                    x += child.DesiredSize.Width - ItemOverlap;
                }
                return finalSize;
            }
        }
    }
}
