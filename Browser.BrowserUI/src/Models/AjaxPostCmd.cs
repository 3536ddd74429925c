/*
 * Carries an HTTP POST for a session: URL, headers and form data as delimited strings, plus a
 * content type.
 */
using Browser.BrowserCore.Extensions;

namespace Browser.BrowserUI.Models
{
    public class AjaxPostCmd : BrowserActionCmd
    {
        public string Url { get; set; }
        //key:value|key:value
        public string Headers { get; set; }
        //key=value&key=value
        public string Datas { get; set; }
        public ContentTypes ContentType { get; set; }
    }
}
