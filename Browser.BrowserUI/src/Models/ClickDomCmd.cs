/*
 * Carries a click on a located DOM element, with asynchronous and mouse flags.
 */
namespace Browser.BrowserUI.Models
{
    public class ClickDomCmd : DomElementCmd
    {
        public bool IsAsync { get; set; }
        public bool ByMouse { get; set; }
    }
}
