/*
 * Holds connection details for an automated browser: type, session, API address, and port, process
 * id and process path, all as strings.
 */
using Browser.BrowserCore;

namespace Browser.BrowserUI.Models
{
    public class AutoBrowserInfo
    {
        public CysaliaBrowserType BrowserType { get; set; }
        //BrowserSession
        public string Session { get; set; }
        public string APIAddress { get; set; }
        public string Port { get; set; }
        public string ProcessId { get; set; }
        public string ProcessPath { get; set; }
    }
}
