/*
 * Plain bag of capture settings: watermark text and placement, capture name, save path and
 * shortcut, each freely settable with no defaults or checks.
 */
namespace ScreenCaptureTool
{
    public class CallParms
    {
        public WaterMarkLocation MarkLocation { get; set; }
        public string WaterMark { get; set; }
        public bool TimeWaterMark { get; set; }
        public string CaptureName { get; set; }
        public bool TimeCaptureName { get; set; }
        public string CustomSavePath { get; set; }
        public bool UsedCustomSavePath { get; set; }
        public CaptureShortcut Shortcut { get; set; }
    }
}
