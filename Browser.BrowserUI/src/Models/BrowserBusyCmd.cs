/*
 * Carries a nullable busy flag that starts as false rather than null.
 */
namespace Browser.BrowserUI.Models
{
    public class BrowserBusyCmd : BrowserActionCmd
    {
        public bool? IsBusy { get; set; } = false;
    }
}
