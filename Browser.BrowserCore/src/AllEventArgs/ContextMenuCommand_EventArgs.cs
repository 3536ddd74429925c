using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 右键菜单执行
    /// </summary>
    public class ContextMenuCommand_EventArgs : EventArgs
    {
    }
}
