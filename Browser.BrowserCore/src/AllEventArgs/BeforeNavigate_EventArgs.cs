using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 导航之前
    /// </summary>
    public class BeforeNavigate_EventArgs : EventArgs
    {
        public string newUrl;

        public BeforeNavigate_EventArgs(string newUrl)
        {
            this.newUrl = newUrl;
        }
    }
}
