/*
 * Carries a PDF output path, an integer scale factor, and landscape and background flags.
 */
namespace Browser.BrowserUI.Models
{
    public class PrintToPdfCmd : BrowserActionCmd
    {
        public string Path { get; set; }
        public int ScaleFactor { get; set; }
        public bool Landscape { get; set; }
        public bool BackgroundsEnabled { get; set; }
    }
}
