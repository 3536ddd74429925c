namespace Browser.Utils.SysCommon
{
    /// <summary>
    /// 日志等级
    /// </summary>
    public enum LOGLEVEL
    {
        /// <summary>
        /// Log levels; the numbers are set explicitly, so keep them fixed. Names that differ only
        /// in spelling share one value.
        /// </summary>
        INFO = 0,
        ERROR = 1,
        DEBUG = 2,
        OFF = 3,
        WARN = 4,
        Fatal = 5,
        S_INFO = 6,
        S_ERROR = 7,
        Info = INFO,
        INFOR = INFO,
        Error = ERROR,
        Warning = WARN
    }
}
