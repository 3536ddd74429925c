/*
 * Adds a timeout, defaulting to 30000, to the inherited element locator.
 */
namespace Browser.BrowserUI.Models
{
    public class WaitDomElementForIDECmd : DomElementCmd
    {
        public int timeout { get; set; } = 30000;
    }
}
