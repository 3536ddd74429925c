using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 页面加载完成
    /// </summary>
    public class DocumentComplete_EventArgs : EventArgs
    {
        public string newUrl;

        public DocumentComplete_EventArgs(string newUrl)
        {
            this.newUrl = newUrl;
        }
    }
}
