using Browser.BrowserUI.Helpers.Browser;
using Browser.BrowserUI.Helpers.Http;
using Browser.Utils.HttpHost;
using Browser.Utils.SysCommon;
using System;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// 浏览器本地服务（自动化接口 /Web/Browser/*、/Tax/*）的启动与停止
    /// </summary>
    public static class HttpServerHelper
    {
        private static HttpServer server;

        /// <summary>
        /// 接口背后执行浏览器操作的对象，由启动方传入或设置
        /// </summary>
        public static IBrowserAction BrowserAction { get; set; }

        /// <summary>
        /// 启动本地服务，不阻塞当前线程。
        /// 传入 browserAction 时（转发进程，NamePipeHttpHelper.HttpThreadRun）本进程承载本地服务；
        /// 不传时（浏览器进程）本进程的操作由 LocalBrowserAction 执行，经命名管道接收转发进程的请求
        /// </summary>
        public static void Run(string url, int port, IBrowserAction browserAction = null)
        {
            if (browserAction == null)
            {
                RunInBrowser(url, port);
                return;
            }
            BrowserAction = browserAction;
            // Robot 的接口（/FstpRPA/* 等）由 Robot 提供
            server = new HttpServer(url, port, false, new[] { "Browser.Robot.Controllers" });
            server.Start("启动本地服务");
        }

        private static void RunInBrowser(string url, int port)
        {
            if (StringEx.IsEmpty(BrowserData.Session))
            {
                BrowserData.Session = Guid.NewGuid().ToString("N");
            }
            BrowserAction = new LocalBrowserAction();
            NamePipeServerHelper.Run(url, port, BrowserData.Session, BrowserAction);
        }

        /// <summary>
        /// 停止本地服务
        /// </summary>
        public static void Stop()
        {
            server?.Stop();
            server = null;
            NamePipeServerHelper.Stop();
        }
    }
}
