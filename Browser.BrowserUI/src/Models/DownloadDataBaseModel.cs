/*
 * Holds one stored download record: file path, original and final URLs, MIME type, a long byte
 * total, start and end times as strings, and an integer status.
 */
namespace Browser.BrowserUI.Models
{
    public class DownloadDataBaseModel
    {
        public string FullPath { get; set; }
        public string OriginalUrl { get; set; }
        public string Url { get; set; }
        public string MimeType { get; set; }
        public long TotalBytes { get; set; }
        public string EndTime { get; set; }
        public string StartTime { get; set; }
        public int Status { get; set; }
    }
}
