using System;

namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 设置 Cookie 命令携带的 Cookie，也是读取 Cookie 的结果
    /// </summary>
    public class CookieModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public DateTime? Expires { get; set; }
        public bool HttpOnly { get; set; }
        public bool Secure { get; set; }
    }
}
