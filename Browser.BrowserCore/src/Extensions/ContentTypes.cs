namespace Browser.BrowserCore.Extensions
{
    /// <summary>
    /// Ajax 提交的内容类型
    /// </summary>
    public enum ContentTypes
    {
        /// <summary>
        /// application/x-www-form-urlencoded（key=value&amp;key=value）
        /// </summary>
        Form,
        /// <summary>
        /// application/json
        /// </summary>
        Json
    }
}
