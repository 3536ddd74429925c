using Microsoft.Win32;

namespace SwEnvTestTool.Helpers
{
    /// <summary>
    /// IE 状态错误
    /// </summary>
    public enum IEEnvError
    {
        /// <summary>
        /// 正常
        /// </summary>
        正常 = 0,
        /// <summary>
        /// 安全等级异常
        /// </summary>
        安全等级异常 = 1,
        /// <summary>
        /// 启用弹出窗口阻止程序设置异常
        /// </summary>
        启用弹出窗口阻止程序设置异常 = 2,
        /// <summary>
        /// 是否启用默认secure socket layer(TLS)异常
        /// </summary>
        TLS设置异常 = 3,
        /// <summary>
        /// 是否允许信任站点客户端证书请求自动提示异常
        /// </summary>
        信任站点设置异常 = 4,
        /// <summary>
        /// 技术异常
        /// </summary>
        技术异常 = 5
    }
}
