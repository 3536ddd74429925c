using SwEnvTestTool.Helpers;
using SwEnvTestTool.Models;

namespace SwEnvTestTool.ViewModels
{
    public enum TestType
    {
        文件检测,
        电脑基础环境检测,
        网络环境检测,
        软件环境检测
    }
    /// <summary>
    /// The states run pending, running, normal, warning, error.
    /// </summary>
    public enum TestState
    {
        待检查,
        检查中,
        检查正常,
        检查警告,
        检查错误
    }
}
