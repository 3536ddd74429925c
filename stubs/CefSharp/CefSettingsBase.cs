// A plain stand-in for CefSharp (the Chromium renderer): the settings Cef.Initialize takes.
using System.Collections.Generic;

namespace CefSharp
{
    public class CefSettingsBase
    {
        public string CachePath { get; set; }

        public string Locale { get; set; }

        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }
}
