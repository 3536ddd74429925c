/*
 * Base for commands that pick a browser by type rather than by session.
 */
using Browser.BrowserCore;

namespace Browser.BrowserUI.Models
{
    public class BrowserCmd
    {
        public CysaliaBrowserType BrowserType { get; set; }
    }
}
