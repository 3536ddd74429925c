using Browser.Utils.SysCommon;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Browser.BrowserCore
{
    /// <summary>
    /// 与内核无关的网页操作。地址、标题由内核在事件中更新，可在任意线程读取；操作在内核控件的界面线程上执行。
    /// </summary>
    public abstract class FBaseBrowser
    {
        /// <summary>
        /// 空白页
        /// </summary>
        public const string Empty_URL = "about:blank";

        /// <summary>
        /// Navigate 等待页面加载完成的最长时间（毫秒）
        /// </summary>
        protected const int NavigateTimeout = 30 * 1000;

        private readonly ManualResetEvent documentCompleted = new ManualResetEvent(false);

        /// <summary>
        /// 承载内核的控件
        /// </summary>
        protected readonly Control Host;

        protected FBaseBrowser(Control host)
        {
            Host = host;
        }

        /// <summary>
        /// 当前地址
        /// </summary>
        public string LocationURL { get; internal set; }

        /// <summary>
        /// 当前标题
        /// </summary>
        public string Title { get; internal set; }

        /// <summary>
        /// 页面是否已请求关闭（终止页面）
        /// </summary>
        public bool IsClosedBrowser { get; protected set; }

        /// <summary>
        /// 内核类型
        /// </summary>
        public abstract CysaliaBrowserType BrowserType { get; }

        /// <summary>
        /// 导航并等待页面加载完成；在界面线程上调用时不等待
        /// </summary>
        public void Navigate(string url)
        {
            if (!Host.InvokeRequired)
            {
                NavigateNoWait(url);
                return;
            }
            documentCompleted.Reset();
            NavigateNoWait(url);
            if (!documentCompleted.WaitOne(NavigateTimeout))
            {
                LogManager.WriteLogEx(LOGLEVEL.WARN, "页面加载超时：" + url);
            }
        }

        /// <summary>
        /// 导航，不等待加载
        /// </summary>
        public void NavigateNoWait(string url)
        {
            OnUI(() => Load(url));
        }

        /// <summary>
        /// 在页面中定义脚本 code 后调用其中的函数 name，返回函数的值；失败返回 null
        /// </summary>
        public object EavaJScript(string name, string code)
        {
            return OnUI(() => Eval(name, code));
        }

        public void Back() => OnUI(GoBack);

        public void Forward() => OnUI(GoForward);

        /// <summary>
        /// 刷新，force 为 true 时忽略缓存
        /// </summary>
        public void Refresh(bool force) => OnUI(() => Reload(force));

        public void StopLoad() => OnUI(Stop);

        public void ShowDevTools() => OnUI(OpenDevTools);

        protected abstract void Load(string url);
        protected abstract object Eval(string name, string code);
        protected abstract void GoBack();
        protected abstract void GoForward();
        protected abstract void Reload(bool force);
        protected abstract void Stop();
        protected abstract void OpenDevTools();

        /// <summary>
        /// 页面加载完成时由内核调用
        /// </summary>
        internal void DocumentCompleted()
        {
            documentCompleted.Set();
        }

        private void OnUI(Action action)
        {
            OnUI<object>(() => { action(); return null; });
        }

        private T OnUI<T>(Func<T> func)
        {
            if (Host.IsDisposed)
            {
                return default(T);
            }
            if (Host.InvokeRequired)
            {
                return (T)Host.Invoke(func);
            }
            return func();
        }
    }
}
