/*
 * Carries a proxy address with a username and password for a session.
 */
namespace Browser.BrowserUI.Models
{
    public class SetBrowserProxyCmd : BrowserActionCmd
    {
        public string Proxy { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
