namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 设置 Cookie 命令携带的 Cookie
    /// </summary>
    public class CookieModel
    {
    }
}
