using Browser.Utils.SysCommon;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Browser.BrowserCore.IE
{
    /// <summary>
    /// IE 内核（WinForms WebBrowser）的网页操作
    /// </summary>
    internal class IEBaseBrowser : FBaseBrowser
    {
        private readonly WebBrowser webBrowser;

        public IEBaseBrowser(Control host, WebBrowser webBrowser) : base(host)
        {
            this.webBrowser = webBrowser;
        }

        public override CysaliaBrowserType BrowserType => CysaliaBrowserType.IE;

        protected override void Load(string url)
        {
            webBrowser.Navigate(url);
        }

        protected override object Eval(string name, string code)
        {
            try
            {
                var doc = webBrowser.Document;
                if (doc == null)
                {
                    return null;
                }
                // 以 script 节点定义函数，再按函数名调用
                var parent = doc.GetElementsByTagName("head").Cast<HtmlElement>().FirstOrDefault() ?? doc.Body;
                if (parent == null)
                {
                    return null;
                }
                var script = doc.CreateElement("script");
                script.SetAttribute("text", code);
                parent.AppendChild(script);
                return doc.InvokeScript(name);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(LOGLEVEL.ERROR, "IE执行脚本" + name + "异常：", ex);
                return null;
            }
        }

        protected override void GoBack()
        {
            webBrowser.GoBack();
        }

        protected override void GoForward()
        {
            webBrowser.GoForward();
        }

        protected override void Reload(bool force)
        {
            webBrowser.Refresh(force ? WebBrowserRefreshOption.Completely : WebBrowserRefreshOption.Normal);
        }

        protected override void Stop()
        {
            webBrowser.Stop();
        }

        public override void AddRequestFilter(string url)
        {
            throw new NotSupportedException("IE内核不能读取响应内容");
        }

        protected override void SetZoom(int percent)
        {
            // IWebBrowser2.ExecWB(OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, percent)
            var browser = webBrowser.ActiveXInstance;
            browser?.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, browser, new object[] { 63, 2, percent, null });
        }

        protected override void OpenDevTools()
        {
            // WebBrowser 控件没有开发者工具
            LogManager.WriteLogEx(LOGLEVEL.INFO, "IE内核不支持开发者工具");
        }
    }
}
