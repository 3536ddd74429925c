/*
 * Three value-setting modes; Default is the zero value and therefore the default.
 */
namespace Browser.BrowserUI.Models
{
	public enum SetDomValueType
	{
		Default,
		ByJQuery,
		ByEvent
	}
}
