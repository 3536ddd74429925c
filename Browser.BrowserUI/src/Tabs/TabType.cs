/*
 * Four tab states; NewOpened is the zero default and Unknow comes last.
 */
namespace Browser.BrowserUI.Tabs
{
	public enum TabType
	{
		NewOpened,
		WebSuccessLoaded,
		NotWebTab,
		Unknow
	}
}
