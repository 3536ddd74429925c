/*
 * Declares two callback delegate types: one without parameters, and one that takes a path and a
 * flag named isOpen.
 */
namespace Browser.TaxCommon.Downloads
{
	public delegate void CompletedDelegate();

	public delegate void CompletedWithStringDelegate(string path, bool isOpen);
}
