/*
 * Picks a download-list icon for a file suffix. The suffix is lower-cased and tested against
 * DownloadFileType's PDF, image, document and compressed ranges in that order, and the first match
 * chooses the icon. Non-string input or an unmatched suffix gets the generic icon.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Browser.BrowserUI.Models.DownloadsUI;

namespace Browser.BrowserUI.Converters
{
    public class DownloadSuffixToImageUrlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every icon is a pack URI into the Resources folder of the Browser.TaxBrowser
            // assembly, so only the file name varies.
            var preUrl = "pack://application:,,,/Browser.TaxBrowser;Component/Resources/";

            if (value is string)
            {
                var suffix = value as string;
                // The suffix is lower-cased before lookup, so its incoming case does not matter
                // against lower-case range entries.
                suffix = suffix.ToLower();

                if (DownloadFileType.PDFTypeRange.Contains(suffix))
                {
                    return preUrl + "download_icon_pdf.png";
                }
                else
                if (DownloadFileType.ImageTypeRange.Contains(suffix))
                {
                    return preUrl + "download_icon_image.png";
                }
                else
                if (DownloadFileType.DocumentTypeRange.Contains(suffix))
                {
                    return preUrl + "download_icon_document.png";
                }
                else
                if (DownloadFileType.CompressedFilesTypeRange.Contains(suffix))
                {
                    return preUrl + "download_icon_compressedFile.png";
                }
            }
            return preUrl + "download_icon_other.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
