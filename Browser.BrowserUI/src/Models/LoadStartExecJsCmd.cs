/*
 * Pairs a URL with JavaScript code for a session's page.
 */
namespace Browser.BrowserUI.Models
{
    public class LoadStartExecJsCmd : BrowserActionCmd
    {
        public string Url { get; set; }
        public string JScriptCode { get; set; }
    }
}
