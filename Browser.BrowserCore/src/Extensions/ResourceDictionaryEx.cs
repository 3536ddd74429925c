using System.Windows;

namespace Browser.BrowserCore.Extensions
{
    /// <summary>
    /// 资源字典扩展
    /// </summary>
    public static class ResourceDictionaryEx
    {
        /// <summary>
        /// 按键取资源，键不存在或类型不符时返回默认值
        /// </summary>
        public static T GetKeyValue<T>(this ResourceDictionary resources, string key)
        {
            if (resources != null && resources.Contains(key) && resources[key] is T value)
            {
                return value;
            }
            return default(T);
        }
    }
}
