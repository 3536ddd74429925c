// A plain stand-in for CefSharp (the Chromium renderer): the request hooks and the shapes they take.
// The stand-in fetches nothing: before each load it asks OnBeforeBrowse and OnBeforeResourceLoad for
// the page's request, and it never has a response to filter.
using System;
using System.Collections.Generic;
using System.IO;

namespace CefSharp
{
    public enum CefReturnValue { Cancel, Continue, ContinueAsync }

    public enum FilterStatus { NeedMoreData, Error, Done }

    public enum UrlRequestStatus { Unknown, Success, IoPending, Canceled, Failed }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
        bool IsMain { get; }
        string Url { get; }
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface IRequest
    {
        ulong Identifier { get; }
        string Url { get; }
        string GetHeaderByName(string name);
        void SetHeaderByName(string name, string value, bool overwrite);
    }

    public interface IResponse
    {
        string Charset { get; }
    }

    public interface IRequestCallback : IDisposable
    {
    }

    public interface IResponseFilter : IDisposable
    {
        bool InitFilter();
        FilterStatus Filter(Stream dataIn, out long dataInRead, Stream dataOut, out long dataOutWritten);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
    }

    public interface IResourceRequestHandler : IDisposable
    {
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
        IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength);
    }

    /// <summary>The stand-in's only frame: the page itself; it runs no script.</summary>
    internal class MainFrame : IFrame
    {
        public MainFrame(string url) { Url = url; }
        public bool IsMain => true;
        public string Url { get; }
        public void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1) { }
    }

    /// <summary>The page request the stand-in hands to the request hooks.</summary>
    internal class Request : IRequest
    {
        private static long lastId;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Request(string url) { Url = url; Identifier = (ulong)System.Threading.Interlocked.Increment(ref lastId); }
        public ulong Identifier { get; }
        public string Url { get; }
        public string GetHeaderByName(string name) => headers.TryGetValue(name, out var value) ? value : null;
        public void SetHeaderByName(string name, string value, bool overwrite)
        {
            if (overwrite || !headers.ContainsKey(name))
            {
                headers[name] = value;
            }
        }
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        bool IRequestHandler.OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
            => OnBeforeBrowse(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);

        IResourceRequestHandler IRequestHandler.GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
            => GetResourceRequestHandler(chromiumWebBrowser, browser, frame, request, isNavigation, isDownload, requestInitiator, ref disableDefaultHandling);

        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect) => false;

        protected virtual IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling) => null;
    }

    public class ResourceRequestHandler : IResourceRequestHandler
    {
        CefReturnValue IResourceRequestHandler.OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
            => OnBeforeResourceLoad(chromiumWebBrowser, browser, frame, request, callback);

        IResponseFilter IResourceRequestHandler.GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
            => GetResourceResponseFilter(chromiumWebBrowser, browser, frame, request, response);

        void IResourceRequestHandler.OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
            => OnResourceLoadComplete(chromiumWebBrowser, browser, frame, request, response, status, receivedContentLength);

        protected virtual CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback) => CefReturnValue.Continue;

        protected virtual IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response) => null;

        protected virtual void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        public void Dispose()
        {
        }
    }
}
