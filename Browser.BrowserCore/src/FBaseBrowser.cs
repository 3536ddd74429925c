using Browser.Utils.SysCommon;
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// 缩放的各级百分比
        /// </summary>
        private static readonly int[] ZoomPercents = { 25, 33, 50, 67, 75, 80, 90, 100, 110, 125, 150, 175, 200, 250, 300, 400, 500 };

        private readonly ManualResetEvent documentCompleted = new ManualResetEvent(false);

        /// <summary>
        /// 收集器：地址包含的文字 → 收集到的响应内容
        /// </summary>
        private readonly Dictionary<string, List<string>> requestFilters = new Dictionary<string, List<string>>();

        /// <summary>
        /// 页面开始加载时执行的脚本：地址包含的文字 → 脚本
        /// </summary>
        private readonly Dictionary<string, string> loadStartScripts = new Dictionary<string, string>();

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
        /// 自动化接口设置的 UserAgent，为空时用内核默认的
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// 页面缩放百分比
        /// </summary>
        public int ZoomPercent { get; private set; } = 100;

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

        /// <summary>
        /// 缩放一级，direction 为 1 放大、-1 缩小，返回缩放后的百分比
        /// </summary>
        public int Zoom(int direction)
        {
            var index = Array.IndexOf(ZoomPercents, ZoomPercent) + Math.Sign(direction);
            ZoomPercent = ZoomPercents[Math.Max(0, Math.Min(ZoomPercents.Length - 1, index))];
            OnUI(() => SetZoom(ZoomPercent));
            return ZoomPercent;
        }

        /// <summary>
        /// 把当前页面打印为 PDF，返回是否生成
        /// </summary>
        public virtual bool PrintToPdf(string path, int scaleFactor, bool landscape, bool backgroundsEnabled)
        {
            throw new NotSupportedException(BrowserType + "内核不能打印PDF");
        }

        /// <summary>
        /// 添加收集器：收集地址包含 url 的响应内容
        /// </summary>
        public virtual void AddRequestFilter(string url)
        {
            lock (requestFilters)
            {
                if (!requestFilters.ContainsKey(url))
                {
                    requestFilters[url] = new List<string>();
                }
            }
        }

        /// <summary>
        /// 收集器收集到的响应内容，autoRemove 时取后移除收集器；没有该收集器时为 null
        /// </summary>
        public List<string> GetRequestFilter(string url, bool autoRemove)
        {
            lock (requestFilters)
            {
                if (!requestFilters.TryGetValue(url ?? "", out var bodies))
                {
                    return null;
                }
                if (autoRemove)
                {
                    requestFilters.Remove(url);
                }
                return bodies.ToList();
            }
        }

        public bool RemoveRequestFilter(string url)
        {
            lock (requestFilters)
            {
                return requestFilters.Remove(url ?? "");
            }
        }

        /// <summary>
        /// 是否有收集器收集该地址的响应
        /// </summary>
        internal bool IsFiltered(string url)
        {
            lock (requestFilters)
            {
                return requestFilters.Keys.Any(url.Contains);
            }
        }

        /// <summary>
        /// 把该地址的响应内容交给收集它的收集器
        /// </summary>
        internal void Collect(string url, string body)
        {
            lock (requestFilters)
            {
                foreach (var filter in requestFilters.Where(a => url.Contains(a.Key)))
                {
                    filter.Value.Add(body);
                }
            }
        }

        /// <summary>
        /// 地址包含 url 的页面开始加载时执行脚本 js
        /// </summary>
        public void AddLoadStartExecJs(string url, string js)
        {
            lock (loadStartScripts)
            {
                loadStartScripts[url ?? ""] = js;
            }
        }

        public bool RemoveLoadStartExecJs(string url)
        {
            lock (loadStartScripts)
            {
                return loadStartScripts.Remove(url ?? "");
            }
        }

        /// <summary>
        /// 该地址的页面开始加载时要执行的脚本
        /// </summary>
        internal List<string> LoadStartScripts(string url)
        {
            lock (loadStartScripts)
            {
                return loadStartScripts.Where(a => (url ?? "").Contains(a.Key)).Select(a => a.Value).ToList();
            }
        }

        protected abstract void Load(string url);
        protected abstract object Eval(string name, string code);
        protected abstract void GoBack();
        protected abstract void GoForward();
        protected abstract void Reload(bool force);
        protected abstract void Stop();
        protected abstract void OpenDevTools();
        protected abstract void SetZoom(int percent);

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
