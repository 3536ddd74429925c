using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 页签图标变化，isLoading 为 true 时显示加载中
    /// </summary>
    public class IconChange_EventArgs : EventArgs
    {
        public string icoUrl;
        public bool isLoading;

        public IconChange_EventArgs(string icoUrl, bool isLoading)
        {
            this.icoUrl = icoUrl;
            this.isLoading = isLoading;
        }
    }
}
