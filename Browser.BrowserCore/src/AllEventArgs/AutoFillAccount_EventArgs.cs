using System;

namespace Browser.BrowserCore.AllEventArgs
{
    /// <summary>
    /// 自动填充账户：登录框所在的框架、站点，获得焦点的输入框类型及用户名、密码输入框的选择器
    /// </summary>
    public class AutoFillAccount_EventArgs : EventArgs
    {
        public string FrameName { get; set; }
        public string Host { get; set; }
        public string NodeType { get; set; }
        public string UsernameQuery { get; set; }
        public string PasswordQuery { get; set; }
    }
}
