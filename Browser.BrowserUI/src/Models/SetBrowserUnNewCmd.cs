/*
 * Carries the UnNew flag for a session's browser.
 */
namespace Browser.BrowserUI.Models
{
    public class SetBrowserUnNewCmd : BrowserActionCmd
    {
        public bool UnNew { get; set; }
    }
}
