namespace Browser.CoreModels.Models
{
    /// <summary>
    /// 应用进程回调插件进程的参数
    /// </summary>
    public class ProcessCallArg
    {
        /// <summary>
        /// 请求类型
        /// </summary>
        public int TypeCode { get; set; }

        /// <summary>
        /// 任务名
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 请求参数， josn
        /// </summary>
        public string CallJson { get; set; }

        /// <summary>
        /// 调用Id，请求携带，响应时携带
        /// </summary>
        public string CallId { get; set; }

        /// <summary>
        /// 标记请求该任务是否异步调用（默认为同步调用）
        /// </summary>
        public bool IsAsync { get; set; }
    }
}
