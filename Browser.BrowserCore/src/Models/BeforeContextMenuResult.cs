namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 右键菜单弹出前事件返回的菜单项
    /// </summary>
    public class BeforeContextMenuResult
    {
    }
}
