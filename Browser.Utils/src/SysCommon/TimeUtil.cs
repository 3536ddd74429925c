using System;

namespace Browser.Utils.SysCommon
{
    public static class TimeUtil
    {
        /// <summary>
        /// 本地时间的毫秒时间戳
        /// </summary>
        public static string GetLocalTimeStamp()
        {
            return DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString();
        }

        /// <summary>
        /// 接口请求用的秒级时间戳
        /// </summary>
        public static string GetNetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }
    }
}
