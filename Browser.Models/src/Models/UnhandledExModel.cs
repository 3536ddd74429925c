namespace Browser.Models.Models
{
    /// <summary>
    /// 未处理异常（崩溃）日志内容
    /// </summary>
    public class UnhandledExModel
    {
        public string Data { get; set; }
        public string Ip { get; set; }
        public int Code { get; set; }
        public string Msg { get; set; }
        public string ExMessage { get; set; }
        public string ExSource { get; set; }
        public string ExStackTrace { get; set; }
        public string nsrsbh { get; set; }
        public string prov { get; set; }
        /// <summary>
        /// 登录时长（分钟）
        /// </summary>
        public string Dlsj { get; set; }
        public string Zjgrmc { get; set; }
        public string Zjjgmc { get; set; }
        public string CxzsVersion { get; set; }
        public string CxzsIniMsg { get; set; }
        /// <summary>
        /// 进程内存（MB）
        /// </summary>
        public double Nc { get; set; }
        public string Tuple { get; set; }
        public string TgNc { get; set; }
        public string BrowserVersion { get; set; }
        public string Mac { get; set; }
        public string BrowserName { get; set; }
        public string OsVersion { get; set; }
    }
}
