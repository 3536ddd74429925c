using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 记住账户
    /// </summary>
    public class RememberAccount_EventArgs : EventArgs
    {
    }
}
