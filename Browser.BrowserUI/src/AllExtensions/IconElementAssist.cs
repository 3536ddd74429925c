using System.Windows;
using System.Windows.Media;

namespace Browser.BrowserUI.AllExtensions
{
    /// <summary>
    /// 按钮图标附加属性：SvgToolStackPanelButtonStyle 等样式的模板用它画出图标
    /// </summary>
    public static class IconElementAssist
    {
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.RegisterAttached(
            "Geometry", typeof(Geometry), typeof(IconElementAssist), new PropertyMetadata(null));

        public static Geometry GetGeometry(DependencyObject obj)
        {
            return (Geometry)obj.GetValue(GeometryProperty);
        }

        public static void SetGeometry(this DependencyObject obj, Geometry value)
        {
            obj.SetValue(GeometryProperty, value);
        }
    }
}
