using Browser.BrowserUI.Helpers.Http;
using Browser.Utils.HttpHost;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// 浏览器本地服务（自动化接口 /Web/Browser/*）的启动与停止
    /// </summary>
    public static class HttpServerHelper
    {
        private static HttpServer server;

        /// <summary>
        /// 接口背后执行浏览器操作的对象，由启动方传入或设置
        /// </summary>
        public static IBrowserAction BrowserAction { get; set; }

        /// <summary>
        /// 启动本地服务，不阻塞当前线程
        /// </summary>
        public static void Run(string url, int port, IBrowserAction browserAction = null)
        {
            if (browserAction != null)
            {
                BrowserAction = browserAction;
            }
            server = new HttpServer(url, port, false);
            server.Start("启动本地服务");
        }

        /// <summary>
        /// 停止本地服务
        /// </summary>
        public static void Stop()
        {
            server?.Stop();
            server = null;
        }
    }
}
