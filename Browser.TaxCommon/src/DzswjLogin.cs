using Browser.Utils.SysCommon;

namespace Browser.TaxCommon
{
    /// <summary>
    /// 调用浏览器（电子税务局登录服务）的类型
    /// </summary>
    public enum CallBrowserType
    {
        通知解锁
    }

    /// <summary>
    /// 电子税务局登录服务。税务局的登录与手机号解锁属外部登录服务，这里是其普通替身：只记录请求，不访问税务局
    /// </summary>
    public static class DzswjLogin
    {
        /// <summary>
        /// 通知解锁手机号的安全验证
        /// </summary>
        /// <param name="callType">调用类型</param>
        /// <param name="sjhm">手机号</param>
        /// <param name="areaCode">地区代码（六位）</param>
        public static void UnLock(CallBrowserType callType, string sjhm, string areaCode)
        {
            LogManager.WriteLogEx(LOGLEVEL.INFO, callType + "：手机号" + sjhm + "，地区" + areaCode + "，电子税务局登录服务不可用，未解锁");
        }
    }
}
