/*
 * Carries the name of a variable for a session's page.
 */
namespace Browser.BrowserUI.Models
{
    public class WaitVariableCmd : BrowserActionCmd
    {
        public string Variable { get; set; }
    }
}
