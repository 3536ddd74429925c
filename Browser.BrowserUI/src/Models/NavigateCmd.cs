/*
 * Carries a target URL; IsWaitComplete defaults to true.
 */
namespace Browser.BrowserUI.Models
{
    public class NavigateCmd : BrowserActionCmd
    {
        public string Url { get; set; }
        public bool IsWaitComplete { get; set; } = true;
    }
}
