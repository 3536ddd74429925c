namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 下载事件的处理结果：IsCancel 取消下载；下载前事件中 FullPath 为保存路径，为空时由内核询问保存位置
    /// </summary>
    public class DownloadResult
    {
        public string FullPath { get; set; }

        public bool IsCancel { get; set; }
    }
}
