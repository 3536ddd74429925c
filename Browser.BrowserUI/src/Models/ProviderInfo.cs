/*
 * Describes one application offered by the platform: identifier, address, port and version, with a
 * browser list that starts empty rather than null.
 */
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    /// <summary>
    /// 平台提供的应用列表
    /// </summary>
    public class ProviderInfo
    {
        public ProviderInfo()
        {
        }

        public string ID { get; set; }
        public string Url { get; set; }
        public int Port { get; set; }
        public string Version { get; set; }
        public List<string> BrowserList { get; set; } = new List<string>();
    }
}
