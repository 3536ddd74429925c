/*
 * Carries a screenshot request for a session's page, with integer left, top, right and bottom
 * values.
 */
namespace Browser.BrowserUI.Models
{
    public class CaptureBrowserCmd : BrowserActionCmd
    {
        public int DLeft { get; set; }
        public int DTop { get; set; }
        public int DRight { get; set; }
        public int DBottom { get; set; }
    }
}
