using Browser.Utils.SysCommon;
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

        private readonly ChromeBrowserUserControl owner;
        private readonly ChromiumWebBrowser browser;

        public ChromeBaseBrowser(ChromeBrowserUserControl owner, ChromiumWebBrowser browser) : base(owner)
        {
            this.owner = owner;
            this.browser = browser;
        }

        public override CysaliaBrowserType BrowserType => CysaliaBrowserType.Chrome;

        protected override void Load(string url)
        {
            if (owner.CancelNavigate(url))
            {
                return;
            }
            browser.Load(url);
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
