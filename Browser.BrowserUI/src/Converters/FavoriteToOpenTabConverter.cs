using System;
using System.Globalization;
using System.Windows.Data;
using Browser.BrowserCore;
using Browser.BrowserUI.Models;

namespace Browser.BrowserUI.Converters
{
    /// <summary>
    /// 收藏夹菜单项 -> 新建标签页命令参数（内核与快捷链接相同，取 DefaultBrowser）
    /// </summary>
    public class FavoriteToOpenTabConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FavoritesModel model = value as FavoritesModel;
            if (model == null || string.IsNullOrWhiteSpace(model.address))
            {
                return null;
            }
            var browserType = BrowserData.AppSettings?.DefaultBrowser == "Chrome" ? CysaliaBrowserType.Chrome : CysaliaBrowserType.IE;
            return new OpenTabCommandParameters(model.address, model.title, "#FFF9F9F9", browserType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
