/*
 * Carries an integer state and tab id plus a URL and title.
 */
namespace Browser.BrowserUI.Models
{
    public class SwitchTabCmd : BrowserActionCmd
    {
        public int State { get; set; }
        public int TabId { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
       
    }
}
