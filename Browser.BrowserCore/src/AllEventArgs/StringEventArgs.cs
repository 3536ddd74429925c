using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 单个字符串参数
    /// </summary>
    public class StringEventArgs : EventArgs
    {
        public string arg;

        public StringEventArgs(string arg)
        {
            this.arg = arg;
        }
    }
}
