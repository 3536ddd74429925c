/*
 * Carries a CookieModel, as a public field, for a session.
 */
using Browser.BrowserCore.Models;

namespace Browser.BrowserUI.Models
{
    public class SetCookieModelCmd : BrowserActionCmd
    {
        public CookieModel Model;
    }
}
