// A plain stand-in for CefSharp (the Chromium renderer): the download hooks. The stand-in fetches
// nothing, so it never calls them; they are the shapes Browser.BrowserCore's download handler fills.
using System;

namespace CefSharp
{
    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback
    {
        void Cancel();
        void Pause();
        void Resume();
    }

    public class DownloadItem
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string OriginalUrl { get; set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public string MimeType { get; set; }
        public long TotalBytes { get; set; }
        public long ReceivedBytes { get; set; }
        public long CurrentSpeed { get; set; }
        public int PercentComplete { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
    }

    public interface IWebBrowser
    {
        string Address { get; }
    }
}
