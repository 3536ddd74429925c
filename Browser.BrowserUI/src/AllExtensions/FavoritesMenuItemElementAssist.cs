using System.Windows;

namespace Browser.BrowserUI.AllExtensions
{
    /// <summary>
    /// 收藏夹菜单附加属性：IsNoItem 为 true 时菜单样式显示“暂无收藏”
    /// </summary>
    public static class FavoritesMenuItemElementAssist
    {
        public static readonly DependencyProperty IsNoItemProperty = DependencyProperty.RegisterAttached(
            "IsNoItem", typeof(bool), typeof(FavoritesMenuItemElementAssist),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsNoItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNoItemProperty);
        }

        public static void SetIsNoItem(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNoItemProperty, value);
        }
    }
}
