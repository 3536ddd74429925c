using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 状态变化，为 null 的项未变化
    /// </summary>
    public class StatusChanged_EventArgs : EventArgs
    {
        public bool? canForward;
        public bool? canBack;
        public string statusMsg;

        public StatusChanged_EventArgs(bool? canForward, bool? canBack, string statusMsg)
        {
            this.canForward = canForward;
            this.canBack = canBack;
            this.statusMsg = statusMsg;
        }
    }
}
