/*
 * Request-filter query for a URL that adds an AutoRemove flag.
 */
namespace Browser.BrowserUI.Models
{
    public class GetRequestFilterCmd : BaseRequestFilterCmd
    {
        public bool AutoRemove { get; set; }
    }
}
