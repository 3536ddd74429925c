namespace Browser.ApiMedium.Models
{
    /// <summary>
    /// 上传日志信息
    /// </summary>
    public class LogContent
    {
        /// <summary>
        /// 信息代码
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 日志内容
        /// </summary>
        public string Content { get; set; }
    }
}
