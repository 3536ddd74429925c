/*
 * Lists which window corners are rounded; None is zero, the enum default.
 */
namespace TechnologyLibrary.ScreenShot
{
    /// <summary>
    /// 窗体圆角类型
    /// </summary>
    public enum RoundStyle
    {
        None = 0,
        All = 1,
        Left = 2,
        Right = 3,
        Top = 4,
        Bottom = 5
    }
}
