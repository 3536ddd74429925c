using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 浏览器按键
    /// </summary>
    public class BrowserKeyEvent_EventArgs : EventArgs
    {
    }
}
