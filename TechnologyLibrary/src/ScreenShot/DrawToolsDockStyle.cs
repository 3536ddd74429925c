/*
 * Lists where the drawing toolbar docks; None is zero, the default.
 */
namespace TechnologyLibrary.ScreenShot
{
    /// <summary>
    /// 绘图工具栏Dock类型
    /// </summary>
    public enum DrawToolsDockStyle
    {
        None = 0,
        Top = 1,
        BottomUp = 2,
        Bottom = 3
    }
}
