/*
 * Carries one window-control action for a session's browser window.
 */
namespace Browser.BrowserUI.Models
{
    public class BrowserWindowStateCmd : BrowserActionCmd
    {
        public EnmuWindwControl Cmd { get; set; }
    }
}
