/*
 * Carries a URL plus activation and creation flags for attaching to a browser of the inherited
 * type.
 */
using Browser.BrowserCore;

namespace Browser.BrowserUI.Models
{
    public class AttachToBrowserCmd : BrowserCmd
    {
        public string OldSession { get; set; }
        public bool IsActive { get; set; }
        public string Url { get; set; }
        public bool IsCreate { get; set; }
    }
}
