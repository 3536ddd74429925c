using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 页面缩放，direction 为 1 放大、-1 缩小
    /// </summary>
    public class PageZoomLevel_EventArgs : EventArgs
    {
        public int direction;

        public PageZoomLevel_EventArgs(int direction)
        {
            this.direction = direction;
        }
    }
}
