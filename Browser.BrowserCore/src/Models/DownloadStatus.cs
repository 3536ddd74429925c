namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 下载状态，按整数存入下载记录表。中文名与英文名同义时取同一个值。
    /// </summary>
    public enum DownloadStatus
    {
        Downloading = 0,
        下载中 = Downloading,

        Completed = 1,
        下载完成 = Completed,

        Fail = 2,
        下载失败 = Fail,

        Cancelled = 3,

        Interuption = 4,

        文件不存在 = 5
    }
}
