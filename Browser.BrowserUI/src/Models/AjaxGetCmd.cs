/*
 * Carries a URL for an HTTP GET within a session's page.
 */
namespace Browser.BrowserUI.Models
{
    public class AjaxGetCmd : BrowserActionCmd
    {
        public string Url { get; set; }
    }
}
