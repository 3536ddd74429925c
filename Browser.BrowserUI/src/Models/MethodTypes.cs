/*
 * Two request methods, GET and POST; GET is the zero default.
 */
namespace Browser.BrowserUI.Models
{
	public enum MethodTypes
	{
		GET,
		POST
	}
}
