/*
 * Six window control values from Max to Hide, numbered 0 to 5.
 */
namespace Browser.BrowserUI.Models
{
	public enum EnmuWindwControl
	{
		Max,
		Min,
		ForceClose,
		Front,
		Activate,
		Hide
	}
}
