using Browser.CoreModels;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 下载项。字段与内核的下载项一一对应，每次赋值都通知界面；属性名也是下载记录表的参数名。
    /// </summary>
    public class DownloadModel : BaseViewModel
    {
        private string id;
        private string fullPath;
        private string url;
        private string originalUrl;
        private string mimeType;
        private long totalBytes;
        private long receivedBytes;
        private long currentSpeed;
        private int percentComplete;
        private DateTime? startTime;
        private DateTime? endTime;
        private DownloadStatus status;
        private bool isCancelled;
        private bool isComplete;
        private bool isPaused;
        private bool isInProgress;
        private bool isCanCancelled;
        private bool isOpenWhenDownloaded;
        private bool isShowDownloadControlPopup;

        public string Id { get => id; set => Set(ref id, value); }

        /// <summary>
        /// 保存路径（下载开始前为内核建议的文件名）
        /// </summary>
        public string FullPath
        {
            get => fullPath;
            set
            {
                Set(ref fullPath, value);
                OnPropertyChanged(nameof(FileName));
                OnPropertyChanged(nameof(Suffix));
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName => Path.GetFileName(fullPath ?? "");

        /// <summary>
        /// 扩展名，不带点，如 pdf
        /// </summary>
        public string Suffix => Path.GetExtension(fullPath ?? "").TrimStart('.');

        public string Url { get => url; set => Set(ref url, value); }
        public string OriginalUrl { get => originalUrl; set => Set(ref originalUrl, value); }
        public string MimeType { get => mimeType; set => Set(ref mimeType, value); }
        public long TotalBytes { get => totalBytes; set => Set(ref totalBytes, value); }
        public long ReceivedBytes { get => receivedBytes; set => Set(ref receivedBytes, value); }

        /// <summary>
        /// 当前速度（字节/秒）
        /// </summary>
        public long CurrentSpeed { get => currentSpeed; set => Set(ref currentSpeed, value); }

        /// <summary>
        /// 完成百分比，未知时为 -1
        /// </summary>
        public int PercentComplete { get => percentComplete; set => Set(ref percentComplete, value); }

        public DateTime? StartTime { get => startTime; set => Set(ref startTime, value); }
        public DateTime? EndTime { get => endTime; set => Set(ref endTime, value); }
        public DownloadStatus Status { get => status; set => Set(ref status, value); }
        public bool IsCancelled { get => isCancelled; set => Set(ref isCancelled, value); }
        public bool IsComplete { get => isComplete; set => Set(ref isComplete, value); }
        public bool IsPaused { get => isPaused; set => Set(ref isPaused, value); }
        public bool IsInProgress { get => isInProgress; set => Set(ref isInProgress, value); }

        /// <summary>
        /// 是否可取消
        /// </summary>
        public bool IsCanCancelled { get => isCanCancelled; set => Set(ref isCanCancelled, value); }

        /// <summary>
        /// 下载完成后打开
        /// </summary>
        public bool IsOpenWhenDownloaded { get => isOpenWhenDownloaded; set => Set(ref isOpenWhenDownloaded, value); }

        /// <summary>
        /// 下载条上该项的菜单是否展开
        /// </summary>
        public bool IsShowDownloadControlPopup { get => isShowDownloadControlPopup; set => Set(ref isShowDownloadControlPopup, value); }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
