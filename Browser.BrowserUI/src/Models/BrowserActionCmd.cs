/*
 * Base for commands aimed at one browser session, optionally narrowed to a page by title, URL or
 * work tab id.
 */
namespace Browser.BrowserUI.Models
{
    public class BrowserActionCmd
    {
        public string Session { get; set; }
        public TargetPage Page { get; set; }
    }

    public class TargetPage
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string WorkTabID { get; set; }
    }
}
