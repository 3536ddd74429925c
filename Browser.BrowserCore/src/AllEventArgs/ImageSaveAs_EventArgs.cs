using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 图片另存为
    /// </summary>
    public class ImageSaveAs_EventArgs : EventArgs
    {
    }
}
