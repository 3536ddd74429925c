namespace Browser.BrowserUI.Models
{
	public enum CloseTabType
	{
		CloseAllTab,
		CloseOtherTab,
		CloseCurrentTab,
		CloseLeftTab,
		CloseRightTab
	}
}
