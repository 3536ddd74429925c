using CefSharp;
using CefSharp.Handler;
using System;
using System.IO;
using System.Text;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// Chrome 请求处理：页面的导航交给导航前事件，请求带上设置的 UserAgent 或浏览器标记，收集器收集匹配地址的响应内容
    /// </summary>
    internal class ChromeRequestHandler : RequestHandler
    {
        private readonly ChromeBrowserUserControl owner;

        public ChromeRequestHandler(ChromeBrowserUserControl owner)
        {
            this.owner = owner;
        }

        protected override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return frame.IsMain && owner.BeforeBrowse(request.Url);
        }

        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return new ResourceHandler(owner);
        }

        /// <summary>
        /// 单个请求的处理
        /// </summary>
        internal class ResourceHandler : ResourceRequestHandler
        {
            private readonly ChromeBrowserUserControl owner;
            private CollectFilter filter;

            public ResourceHandler(ChromeBrowserUserControl owner)
            {
                this.owner = owner;
            }

            protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
            {
                var userAgent = owner.RequestUserAgent(request.Url, request.GetHeaderByName("User-Agent"));
                if (userAgent != null)
                {
                    request.SetHeaderByName("User-Agent", userAgent, true);
                }
                return CefReturnValue.Continue;
            }

            protected override IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
            {
                filter = owner.BaseBrowser.IsFiltered(request.Url) ? new CollectFilter() : null;
                return filter;
            }

            protected override void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
            {
                if (filter != null && status == UrlRequestStatus.Success)
                {
                    owner.BaseBrowser.Collect(request.Url, filter.Text(response.Charset));
                }
            }
        }

        /// <summary>
        /// 响应内容原样交回内核，同时留下一份
        /// </summary>
        internal class CollectFilter : IResponseFilter
        {
            private readonly MemoryStream body = new MemoryStream();

            public bool InitFilter()
            {
                return true;
            }

            public FilterStatus Filter(Stream dataIn, out long dataInRead, Stream dataOut, out long dataOutWritten)
            {
                if (dataIn == null)
                {
                    dataInRead = dataOutWritten = 0;
                    return FilterStatus.Done;
                }
                // 输出区放不下时，其余的下次再交回
                var buffer = new byte[Math.Min(dataIn.Length, dataOut.Length)];
                var read = dataIn.Read(buffer, 0, buffer.Length);
                dataOut.Write(buffer, 0, read);
                body.Write(buffer, 0, read);
                dataInRead = dataOutWritten = read;
                return dataInRead < dataIn.Length ? FilterStatus.NeedMoreData : FilterStatus.Done;
            }

            public string Text(string charset)
            {
                Encoding encoding;
                try
                {
                    encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
                }
                catch (ArgumentException)
                {
                    encoding = Encoding.UTF8;
                }
                return encoding.GetString(body.ToArray());
            }

            public void Dispose()
            {
            }
        }
    }
}
