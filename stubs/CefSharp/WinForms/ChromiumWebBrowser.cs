// A plain stand-in for CefSharp's WinForms browser (the Chromium renderer). It renders nothing (a blank
// control) and runs no script; it keeps what callers read: the address, the title (the address, as
// Chromium shows for a page without one), the loading state and the back/forward history, and raises
// the browser events in the order Chromium does when a page loads. It asks the request handler before
// each load, hands its keys to the keyboard handler, and prints a blank page.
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
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        public string Address { get; private set; }

        public string Title { get; private set; }

        public bool IsLoading { get; private set; }

        public bool CanGoBack => historyIndex > 0;

        public bool CanGoForward => historyIndex < history.Count - 1;

        public IDownloadHandler DownloadHandler { get; set; }

        public IRequestHandler RequestHandler { get; set; }

        public IKeyboardHandler KeyboardHandler { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public double ZoomLevel { get; private set; }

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
            if (Cancelled(url))
            {
                return;
            }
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
            if (CanGoBack && !Cancelled(history[historyIndex - 1]))
            {
                Show(history[--historyIndex]);
            }
        }

        public void Forward()
        {
            if (CanGoForward && !Cancelled(history[historyIndex + 1]))
            {
                Show(history[++historyIndex]);
            }
        }

        public void Reload(bool ignoreCache = false)
        {
            if (historyIndex >= 0 && !Cancelled(history[historyIndex]))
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

        public void ExecuteScriptAsync(string script)
        {
            // No script engine: the script is not run.
        }

        public void SetZoomLevel(double zoomLevel)
        {
            ZoomLevel = zoomLevel;
        }

        public Task<bool> PrintToPdfAsync(string path, PdfPrintSettings settings = null)
        {
            BlankPdf.Write(path, settings?.Landscape ?? false);
            return Task.FromResult(true);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            e.Handled |= PreKey(KeyType.RawKeyDown, e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            e.Handled |= PreKey(KeyType.KeyUp, e);
        }

        private bool PreKey(KeyType type, KeyEventArgs e)
        {
            var shortcut = false;
            var modifiers = (e.Control ? CefEventFlags.ControlDown : 0) | (e.Shift ? CefEventFlags.ShiftDown : 0) | (e.Alt ? CefEventFlags.AltDown : 0);
            return KeyboardHandler?.OnPreKeyEvent(this, null, type, (int)e.KeyCode, 0, modifiers, false, ref shortcut) ?? false;
        }

        /// <summary>
        /// Like Chromium, asks the request handler before the page is browsed to and before its request
        /// is sent; true when the handler cancels.
        /// </summary>
        private bool Cancelled(string url)
        {
            if (RequestHandler == null)
            {
                return false;
            }
            var frame = new MainFrame(url);
            var request = new Request(url);
            if (RequestHandler.OnBeforeBrowse(this, null, frame, request, false, false))
            {
                return true;
            }
            var disableDefaultHandling = false;
            var resourceHandler = RequestHandler.GetResourceRequestHandler(this, null, frame, request, true, false, null, ref disableDefaultHandling);
            return resourceHandler?.OnBeforeResourceLoad(this, null, frame, request, null) == CefReturnValue.Cancel;
        }

        private void Show(string url)
        {
            Address = url;
            AddressChanged?.Invoke(this, new AddressChangedEventArgs(url));
            IsLoading = true;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(CanGoBack, CanGoForward, true));
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(new MainFrame(url)));
            StatusMessage?.Invoke(this, new StatusMessageEventArgs(url));
            Title = url;
            TitleChanged?.Invoke(this, new TitleChangedEventArgs(url));
            IsLoading = false;
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(new MainFrame(url)));
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(CanGoBack, CanGoForward, false));
            StatusMessage?.Invoke(this, new StatusMessageEventArgs(""));
        }
    }
}
