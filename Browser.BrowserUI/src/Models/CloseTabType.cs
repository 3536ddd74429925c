/*
 * Six ways to pick which tabs to close; CloseAllTab is the zero default.
 */
namespace Browser.BrowserUI.Models
{
	public enum CloseTabType
	{
		CloseAllTab,
		CloseOtherTab,
		CloseCurrentTab,
		CloseLeftTab,
		CloseRightTab,
		/// <summary>
		/// 关闭业务生成的标签（不弹出确认）
		/// </summary>
		GeneratedTabs
	}
}
