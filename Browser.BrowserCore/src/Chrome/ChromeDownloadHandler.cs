using Browser.BrowserCore.Models;
using Browser.Utils.SysCommon;
using CefSharp;
using System;
using System.Collections.Concurrent;

namespace Browser.BrowserCore.Chrome
{
    /// <summary>
    /// Chrome 下载：内核的下载项转为 DownloadModel 交给下载事件，并按下载项 Id 保留内核回调，供取消、暂停、继续使用
    /// </summary>
    internal class ChromeDownloadHandler : IDownloadHandler
    {
        private readonly Func<DownloadModel, DownloadResult> beforeDownload;
        private readonly Func<DownloadModel, DownloadResult> downloading;
        private readonly ConcurrentDictionary<string, IDownloadItemCallback> callbacks = new ConcurrentDictionary<string, IDownloadItemCallback>();

        public ChromeDownloadHandler(Func<DownloadModel, DownloadResult> beforeDownload, Func<DownloadModel, DownloadResult> downloading)
        {
            this.beforeDownload = beforeDownload;
            this.downloading = downloading;
        }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            var result = beforeDownload(ToModel(downloadItem));
            // 不继续即放弃下载
            if (result != null && result.IsCancel)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "取消下载：" + downloadItem.Url);
                return;
            }
            // 未给出保存路径时由内核询问保存位置
            var path = result?.FullPath;
            callback.Continue(path ?? "", StringEx.IsEmpty(path));
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            var id = downloadItem.Id.ToString();
            if (downloadItem.IsInProgress)
            {
                callbacks[id] = callback;
            }
            else
            {
                callbacks.TryRemove(id, out _);
            }
            var result = downloading(ToModel(downloadItem));
            if (result != null && result.IsCancel && downloadItem.IsInProgress)
            {
                callback.Cancel();
            }
        }

        public void Cancel(string id)
        {
            if (callbacks.TryRemove(id ?? "", out var callback))
            {
                callback.Cancel();
            }
        }

        public void Pause(string id)
        {
            if (callbacks.TryGetValue(id ?? "", out var callback))
            {
                callback.Pause();
            }
        }

        public void Resume(string id)
        {
            if (callbacks.TryGetValue(id ?? "", out var callback))
            {
                callback.Resume();
            }
        }

        private static DownloadModel ToModel(DownloadItem item)
        {
            return new DownloadModel
            {
                Id = item.Id.ToString(),
                // 下载开始前内核只给出建议的文件名
                FullPath = StringEx.IsEmpty(item.FullPath) ? item.SuggestedFileName : item.FullPath,
                Url = item.Url,
                OriginalUrl = item.OriginalUrl,
                MimeType = item.MimeType,
                TotalBytes = item.TotalBytes,
                ReceivedBytes = item.ReceivedBytes,
                CurrentSpeed = item.CurrentSpeed,
                PercentComplete = item.PercentComplete,
                StartTime = item.StartTime,
                EndTime = item.EndTime,
                IsInProgress = item.IsInProgress,
                IsComplete = item.IsComplete,
                IsCancelled = item.IsCancelled
            };
        }
    }
}
