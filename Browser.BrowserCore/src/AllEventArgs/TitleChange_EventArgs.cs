using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 标题变化
    /// </summary>
    public class TitleChange_EventArgs : EventArgs
    {
        public string title;
        public string curUrl;

        public TitleChange_EventArgs(string title, string curUrl)
        {
            this.title = title;
            this.curUrl = curUrl;
        }
    }
}
