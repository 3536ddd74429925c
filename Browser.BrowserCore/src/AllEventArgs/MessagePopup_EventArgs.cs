using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 网页弹窗
    /// </summary>
    public class MessagePopup_EventArgs : EventArgs
    {
    }
}
