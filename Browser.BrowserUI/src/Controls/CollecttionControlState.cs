/*
 * Three states, Closed, Deleted and Commit, which take the default values 0, 1 and 2.
 */
using System.Windows;

namespace Browser.BrowserUI.Controls
{
	public enum CollecttionControlState
	{
		Closed,
		Deleted,
		Commit
	}
}
