/*
 * Carries a cookie string for a URL with an integer expires value, as public fields.
 */
namespace Browser.BrowserUI.Models
{
    public class SetCookieForIDECmd : BrowserActionCmd
    {
        public string url;
        public string cookies;
        public int expires;

    }
}
