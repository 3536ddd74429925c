namespace Browser.BrowserUI.Models
{
    /// <summary>
    /// HTML文档的相关信息(便于业务部分读取)
    /// </summary>
    public class HtmlDocumentInfo
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { set; get; }
        /// <summary>
        /// 地址
        /// </summary>
        public string Url { set; get; }
        /// <summary>
        /// 标识符
        /// </summary>
        public string TabId { set; get; }
    }
}
