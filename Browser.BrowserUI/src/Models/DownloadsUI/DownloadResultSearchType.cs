/*
 * Six download-list filters, each handled in DownloadPage's filter switch.
 */
namespace Browser.BrowserUI.Models.DownloadsUI
{
	public enum DownloadResultSearchType
	{
		ALL,
		PDF,
		Document,
		Image,
		CompressedFiles,
		Other
	}
}
