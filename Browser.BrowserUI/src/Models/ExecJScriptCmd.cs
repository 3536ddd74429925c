/*
 * Carries a JavaScript source string for a session's page.
 */
namespace Browser.BrowserUI.Models
{
    public class ExecJScriptCmd : BrowserActionCmd
    {
        public string JScriptCode { get; set; }
    }
}
