/*
 * Waits for a DOM element using only the inherited locator fields.
 */
namespace Browser.BrowserUI.Models
{
    public class WaitDomElementCmd : DomElementCmd
    {
      
    }
}
