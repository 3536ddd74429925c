/*
 * Seven option kinds numbered from 0; the downloads page uses WARNING_MESSAGE for its delete-all
 * notice.
 */
namespace Browser.BrowserUI.Controls.HintUI
{
	public enum OptionType
	{
		SUCCESS_MESSAGE,
		WARNING_MESSAGE,
		ERROR_MESSAGE,
		NONE_HEADER,
		CONTROL_MESSAGE,
		CONTROL_NONE,
		NOICON_MESSAGE
	}
}
