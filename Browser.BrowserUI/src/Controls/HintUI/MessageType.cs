/*
 * Three message kinds; the last member shares ERROR_MESSAGE's value, so the two names compare
 * equal.
 */
namespace Browser.BrowserUI.Controls.HintUI
{
	public enum MessageType
	{
		SUCCESS_MESSAGE,
		WARNING_MESSAGE,
		ERROR_MESSAGE,
		错误提示 = ERROR_MESSAGE
	}
}
