/*
 * Enumerates the screenshot drawing tools; None is zero, so it is the default value.
 */
namespace TechnologyLibrary.ScreenShot
{
    /// <summary>
    /// 绘图样式
    /// </summary>
    public enum DrawStyle
    {
        None = 0,
        Rectangle = 1,
        Ellipse = 2,
        Arrow = 3,
        Text = 4,
        Line = 5,
        Mosaic = 6
    }
}
