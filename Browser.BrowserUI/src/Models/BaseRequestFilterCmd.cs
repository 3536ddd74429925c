/*
 * Base for request-filter commands; it adds a URL to the session target.
 */
namespace Browser.BrowserUI.Models
{
    public class BaseRequestFilterCmd : BrowserActionCmd
    {
        public string Url { get; set; }
    }
}
