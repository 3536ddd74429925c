/*
 * Six hint kinds, numbered 0 to 5 in declaration order.
 */
namespace Browser.BrowserUI.Models
{
	public enum HintType
	{
		NoLoginDzswj,
		NoLoginSap,
		NoEnterprise,
		LoadFailedOrTimeOut,
		IsDeclarated,
		DataLoading
	}
}
