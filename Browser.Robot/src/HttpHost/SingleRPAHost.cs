using Browser.Utils.HttpHost;
using Browser.Utils.SysCommon;

namespace Browser.Robot.HttpHost
{
    /// <summary>
    /// Robot 的 HTTP 服务；同一时间只执行一个任务（忙碌标记）
    /// </summary>
    public static class SingleRPAHost
    {
        private static HttpServer httpServer;
        private static readonly object busyLocker = new object();
        private static string busyName;

        /// <summary>
        /// 启动 HTTP 服务并等待，直到 Stop
        /// </summary>
        public static void Run(string url, int port)
        {
            // 浏览器的接口（/Web/Browser/*、/Tax/*）由浏览器的本地服务提供
            httpServer = new HttpServer(url, port, true, new[] { "Browser.HttpServer.Core", "Browser.TaxBrowserUI" });
            httpServer.Start("启动Robot服务");
        }

        /// <summary>
        /// 停止 HTTP 服务，Run 返回
        /// </summary>
        public static void Stop()
        {
            httpServer?.Stop();
        }

        /// <summary>
        /// 空闲时标记为执行 name，返回 true；正在执行其他任务时返回 false
        /// </summary>
        public static bool TrySetBusy(string name)
        {
            lock (busyLocker)
            {
                if (busyName != null)
                {
                    LogManager.WriteLogEx(LOGLEVEL.INFO, $"{busyName}正在执行，{name}未执行");
                    return false;
                }
                busyName = name;
                return true;
            }
        }

        /// <summary>
        /// 任务 name 执行完毕
        /// </summary>
        public static void UnBusy(string name)
        {
            lock (busyLocker)
            {
                if (busyName == name)
                {
                    busyName = null;
                }
            }
        }
    }
}
