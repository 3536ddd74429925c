using Browser.Utils.SysCommon.Models;

namespace Browser.Utils.SysCommon
{
    /// <summary>
    /// 本机IE版本
    /// </summary>
    public static class IEVersion
    {
        /// <summary>
        /// IE主版本号，读不到为0
        /// </summary>
        public static int GetMajorVersion()
        {
            return Device.Instance.LocalIEVersion;
        }
    }
}
