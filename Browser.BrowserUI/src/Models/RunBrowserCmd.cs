/*
 * Carries a browser path and a start URL for a browser of the inherited type.
 */
using Browser.BrowserCore;

namespace Browser.BrowserUI.Models
{
    public class RunBrowserCmd : BrowserCmd
    {
        public string BrowserPath { get; set; }
        public string Url { get; set; }
    }
}
