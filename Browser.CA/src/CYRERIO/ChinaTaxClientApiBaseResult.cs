namespace Browser.CYRERIO
{
    /// <summary>
    /// 基本的返回参数
    /// </summary>
    public class ChinaTaxApiBaseResult
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 返回结果
        /// </summary>
        public string msg { get; set; }
    }

    /// <summary>
    /// 获取版本
    /// </summary>
    public class ChinaTaxApiVersion : ChinaTaxApiBaseResult
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }
    }

    /// <summary>
    /// 发送数据返回参数
    /// </summary>
    public class CertInfo : ChinaTaxApiBaseResult
    {
        /// <summary>
        /// 证书主题备用名称 字母数字组合 
        /// </summary>
        public string certInfo { get; set; }
    }
}
