using System;

namespace Browser.Utils.AssemblyEx.CrossDomain
{
    /// <summary>
    /// 包装主域宿主的代理：主域宿主已断开（远程对象过期等）时调用失败不影响子域
    /// </summary>
    public class MainHostContainer : IMainHost
    {
        private readonly IMainHost mainHost;

        public MainHostContainer(IMainHost mainHost)
        {
            this.mainHost = mainHost;
        }

        public void LogError(string error)
        {
            try
            {
                mainHost?.LogError(error);
            }
            catch (Exception)
            {
            }
        }
    }
}
