/*
 * Carries a JavaScript function's name and code for a session's page.
 */
namespace Browser.BrowserUI.Models
{
    public class ExecuteJsFunctionCmd : BrowserActionCmd
    {
        public string FunctionName { get; set; }
        public string FunctionCode { get; set; }
    }
}
