/*
 * Carries one named cookie for a URL with its data and a DateTime expiry, as public fields.
 */
using System;

namespace Browser.BrowserUI.Models
{
    public class SetCookieCmd : BrowserActionCmd
    {
        public string Url;
        public string CookieName;
        public string CookieData;
        public DateTime ExpiresDate;
       
    }
}
