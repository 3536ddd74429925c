/*
 * Logging severity levels with fixed numeric values, from INFO at 0 to OFF at 3.
 */
namespace Browser.PrinterControl.Utils
{
    /// <summary>
    /// 日志等级
    /// </summary>
    public enum  LOGLEVEL
    {
         INFO=0,
         ERROR=1,
         DEBUG=2,
         OFF=3 

    }
}
