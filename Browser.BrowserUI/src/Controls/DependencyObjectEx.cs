/*
 * Extension methods that climb from a WPF element toward its ancestors. GetParentObject finds one
 * parent by trying the content-element parent, then the logical Parent, then the visual parent.
 * TryFindParent calls it repeatedly until an ancestor of the requested type appears or the chain
 * ends.
 */
using System.Windows;
using System.Windows.Media;

namespace Browser.BrowserUI.Controls
{
    public static class DependencyObjectEx
    {
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = child.GetParentObject();
            if (parentObject == null) return null;

            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return TryFindParent<T>(parentObject);
        }

        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null) return null;

            //content element
            ContentElement conte = child as ContentElement;

            if (conte != null)
            {
                // Content elements are not visuals, so this branch returns before the
                // VisualTreeHelper fallback is ever reached for them.
                DependencyObject parent = ContentOperations.GetParent(conte);
                if (parent != null) return parent;

                FrameworkContentElement fce = conte as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            //other

            FrameworkElement fe = child as FrameworkElement;
            if (fe != null)
            {
                DependencyObject parent = fe.Parent;
                if (parent != null)
                    return parent;
            }

            // Reached when a FrameworkElement has no logical parent, as with parts created from a
            // template, or when the element is not a FrameworkElement.
            return VisualTreeHelper.GetParent(child);

        }
    }
}
