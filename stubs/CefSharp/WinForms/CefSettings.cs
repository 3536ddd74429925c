// A plain stand-in for CefSharp (the Chromium renderer): the WinForms settings class.
namespace CefSharp.WinForms
{
    public class CefSettings : CefSettingsBase
    {
    }
}
