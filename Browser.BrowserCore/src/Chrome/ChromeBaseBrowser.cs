using Browser.Utils.SysCommon;
using CefSharp;
using CefSharp.WinForms;
using System;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// Chrome 内核（CefSharp）的网页操作
    /// </summary>
    internal class ChromeBaseBrowser : FBaseBrowser
    {
        /// <summary>
        /// 等待脚本结果的最长时间
        /// </summary>
        private static readonly TimeSpan EvalTimeout = TimeSpan.FromSeconds(10);

        private readonly ChromiumWebBrowser browser;

        public ChromeBaseBrowser(ChromeBrowserUserControl owner, ChromiumWebBrowser browser) : base(owner)
        {
            this.browser = browser;
        }

        public override CysaliaBrowserType BrowserType => CysaliaBrowserType.Chrome;

        protected override void Load(string url)
        {
            browser.Load(url);
        }

        public override bool PrintToPdf(string path, int scaleFactor, bool landscape, bool backgroundsEnabled)
        {
            return browser.PrintToPdfAsync(path, new PdfPrintSettings { ScaleFactor = scaleFactor, Landscape = landscape, BackgroundsEnabled = backgroundsEnabled }).Result;
        }

        protected override void SetZoom(int percent)
        {
            // Chromium 每级缩放为 1.2 倍
            browser.SetZoomLevel(Math.Log(percent / 100.0, 1.2));
        }

        protected override object Eval(string name, string code)
        {
            var task = browser.EvaluateScriptAsync(code + ";\n" + name + "();", EvalTimeout);
            if (!task.Wait(EvalTimeout))
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "Chrome执行脚本超时：" + name);
                return null;
            }
            if (!task.Result.Success)
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "Chrome执行脚本" + name + "失败：" + task.Result.Message);
                return null;
            }
            return task.Result.Result;
        }

        protected override void GoBack()
        {
            browser.Back();
        }

        protected override void GoForward()
        {
            browser.Forward();
        }

        protected override void Reload(bool force)
        {
            browser.Reload(force);
        }

        protected override void Stop()
        {
            browser.Stop();
        }

        protected override void OpenDevTools()
        {
            browser.ShowDevTools();
        }
    }
}
