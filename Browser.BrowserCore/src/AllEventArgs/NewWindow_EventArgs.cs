using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 弹出新窗口
    /// </summary>
    public class NewWindow_EventArgs : EventArgs
    {
        public string newUrl;

        public NewWindow_EventArgs(string newUrl)
        {
            this.newUrl = newUrl;
        }
    }
}
