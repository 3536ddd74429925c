/*
 * Carries a URL, as a public field, for a session's cookie command.
 */
namespace Browser.BrowserUI.Models
{
    public class CookieCmd : BrowserActionCmd
    {
        public string Url;
    }
}
