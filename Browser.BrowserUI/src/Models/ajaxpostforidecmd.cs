/*
 * Carries an AJAX request for a session: URL, method type, header and data strings, and a content
 * type.
 */
using Browser.BrowserCore.Extensions;

namespace Browser.BrowserUI.Models
{
    public class AjaxPostForIDECmd : BrowserActionCmd
    {
        public string url { get; set; }
        public MethodTypes method { get; set; }
        public string header { get; set; }
        public string data { get; set; }
        public ContentTypes ContentType { get; set; }
    }
}
