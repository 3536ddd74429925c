/*
 * Resizes a popup by walking up the visual tree from its content to the enclosing PopupRoot
 * element, then setting that element's width and height.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Browser.Utils.Extensions
{
    public static class PopupEx
    {
        private static FrameworkElement PopupRootParent(DependencyObject child)
        {
            var parent = child;
            do
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                // The match is made on the full type name text that ToString returns, climbing
                // until a parent is null.
                if (parent != null && parent.ToString() == "System.Windows.Controls.Primitives.PopupRoot")
                {
                    return parent as FrameworkElement;
                }
            } while (parent != null);
            return null;
        }
        public static void SetSize(this Popup popup, double width, double height)
        {
            var popupRoot = PopupRootParent(popup.Child);
            if (popupRoot == null)
            {
                // When there is no PopupRoot ancestor, the size is left unchanged and no error is
                // raised.
                return;
            }
            popupRoot.Height = height;
            popupRoot.Width = width;
        }
    }
}
