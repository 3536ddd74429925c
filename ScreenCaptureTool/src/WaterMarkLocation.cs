namespace ScreenCaptureTool
{
    /// <summary>
    /// 水印位置（命令行按名称传入 MarkLocation，未传时为右下角）
    /// </summary>
    public enum WaterMarkLocation
    {
        BottomRight,
        BottomLeft,
        TopLeft,
        TopRight,
        Center
    }
}
