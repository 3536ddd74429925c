/*
 * Pairs a download path with a value and a remark.
 */
namespace Browser.BrowserUI.Models
{
    public class DownloadPathFlags
    {
        public string Path { get; set; }
        public string Value { get; set; }
        public string Remark { get; set; }
    }
}
