/*
 * Carries a method name and an object array of arguments for a session.
 */
namespace Browser.BrowserUI.Models
{
    public class RequestSapApiCmd : BrowserActionCmd
    {
        public string MethodName { get; set; }
        public object[] MethodParms { get; set; }
    }
}
