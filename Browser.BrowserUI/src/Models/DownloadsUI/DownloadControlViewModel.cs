/*
 * Holds the observable list of download entries for the downloads view, plus fixed extension lists
 * per file category, each one string with names separated by the full-width enumeration comma.
 */
using Browser.BrowserCore.Models;
using System.Collections.ObjectModel;

namespace Browser.BrowserUI.Models.DownloadsUI
{
    public class DownloadControlViewModel
    {
        public ObservableCollection<Browser.BrowserCore.Models.DownloadModel> DownloadList { get; set; } = new ObservableCollection<Browser.BrowserCore.Models.DownloadModel>();
    }

    public class DownloadFileType
    {
        public static string PDFTypeRange = "pdf";
        public static string DocumentTypeRange = "doc、docx、dotx、htm、html、rtf、txt、xml、xps、xlsx、xls、csv";
        public static string ImageTypeRange = "bmp、jpeg、jpg、png、gif、pcx、tga、exif、fpx、svg、psd、webp";
        public static string CompressedFilesTypeRange = "rar、tar、zip、gzip、cab、uue、arj、bz2、lzh、jar、ace、iso、7-zip、z";
    }
}
