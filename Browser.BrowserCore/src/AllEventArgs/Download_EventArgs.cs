using Browser.BrowserCore.Models;
using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 下载事件，downloadModel 为内核当前的下载项
    /// </summary>
    public class Download_EventArgs : EventArgs
    {
        public DownloadModel downloadModel;

        public Download_EventArgs(DownloadModel downloadModel)
        {
            this.downloadModel = downloadModel;
        }
    }
}
