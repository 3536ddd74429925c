namespace Browser.BrowserCore.Extensions
{
    /// <summary>
    /// 页面滚动方式
    /// </summary>
    public enum ScrollType
    {
        /// <summary>
        /// 滚动到坐标 X、Y
        /// </summary>
        ScrollTo,
        /// <summary>
        /// 将 Selector 选中的元素滚动到可见
        /// </summary>
        ScrollIntoView
    }
}
