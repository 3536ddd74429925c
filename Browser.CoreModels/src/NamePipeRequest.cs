namespace Browser.CoreModels.Models
{
    /// <summary>
    /// 跨进程请求
    /// </summary>
    public class NamePipeRequest
    {
        /// <summary>
        /// 请求类型
        /// </summary>
        public string RequestType { get; set; }

        /// <summary>
        /// 请求的内容，json字符串
        /// </summary>
        public string RequestContent { get; set; }

        /// <summary>
        /// 是否等待任务执行完成
        /// 默认需要等待
        /// </summary>
        public bool IsWait { get; set; } = true;
    }
}
