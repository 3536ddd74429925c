/*
 * Carries a proxy string on its own, tied to no browser session.
 */
namespace Browser.BrowserUI.Models
{
    public class SetProxyCmd
    {
        public string Proxy { get; set; }
    }
}
