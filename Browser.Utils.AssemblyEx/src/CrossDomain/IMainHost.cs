namespace Browser.Utils.AssemblyEx.CrossDomain
{
    /// <summary>
    /// 主域宿主：子应用程序域通过它把日志写回主域
    /// </summary>
    public interface IMainHost
    {
        void LogError(string error);
    }
}
