/*
 * Carries a user agent string for a session.
 */
namespace Browser.BrowserUI.Models
{
    public class SetUserAgentCmd : BrowserActionCmd
    {
        public string UserAgent { get; set; }
    }
}
