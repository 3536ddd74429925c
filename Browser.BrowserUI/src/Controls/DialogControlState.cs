/*
 * Three states, Closed, Commit and Cancle, where Closed is the zero default.
 */
using System.Windows;

namespace Browser.BrowserUI.Controls
{
	public enum DialogControlState
	{
		Closed,
		Commit,
		Cancle
	}
}
