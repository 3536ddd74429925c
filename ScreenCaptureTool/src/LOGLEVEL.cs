namespace ScreenCaptureTool
{
    /// <summary>
    /// 日志等级
    /// </summary>
    public enum LOGLEVEL
    {
        INFO = 0,
        ERROR = 1,
        DEBUG = 2,
        OFF = 3
    }
}
