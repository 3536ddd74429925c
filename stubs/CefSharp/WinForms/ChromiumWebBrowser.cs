// A plain stand-in for CefSharp's WinForms browser (the Chromium renderer). It renders nothing (a blank
// control) and runs no script; it keeps what callers read: the address, the title (the address, as
// Chromium shows for a page without one), the loading state and the back/forward history, and raises
// the browser events in the order Chromium does when a page loads.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly List<string> history = new List<string>();
        private int historyIndex = -1;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        public string Address { get; private set; }

        public string Title { get; private set; }

        public bool IsLoading { get; private set; }

        public bool CanGoBack => historyIndex > 0;

        public bool CanGoForward => historyIndex < history.Count - 1;

        public IDownloadHandler DownloadHandler { get; set; }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Like Chromium, the address given to the constructor loads once the browser exists.
            if (!string.IsNullOrEmpty(Address) && history.Count == 0)
            {
                Load(Address);
            }
        }

        public void Load(string url)
        {
            if (historyIndex < history.Count - 1)
            {
                history.RemoveRange(historyIndex + 1, history.Count - historyIndex - 1);
            }
            history.Add(url);
            historyIndex = history.Count - 1;
            Show(url);
        }

        public void Back()
        {
            if (CanGoBack)
            {
                Show(history[--historyIndex]);
            }
        }

        public void Forward()
        {
            if (CanGoForward)
            {
                Show(history[++historyIndex]);
            }
        }

        public void Reload(bool ignoreCache = false)
        {
            if (historyIndex >= 0)
            {
                Show(history[historyIndex]);
            }
        }

        public void Stop()
        {
            IsLoading = false;
        }

        public void ShowDevTools()
        {
            // Nothing is rendered, so there is nothing to inspect.
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "no script engine in the CefSharp stand-in" });
        }

        private void Show(string url)
        {
            Address = url;
            AddressChanged?.Invoke(this, new AddressChangedEventArgs(url));
            IsLoading = true;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(CanGoBack, CanGoForward, true));
            StatusMessage?.Invoke(this, new StatusMessageEventArgs(url));
            Title = url;
            TitleChanged?.Invoke(this, new TitleChangedEventArgs(url));
            IsLoading = false;
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(url));
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(CanGoBack, CanGoForward, false));
            StatusMessage?.Invoke(this, new StatusMessageEventArgs(""));
        }
    }
}
