namespace Browser.BrowserCore.Models
{
    /// <summary>
    /// 元素或区域的位置与大小
    /// </summary>
    public class BoundingRect
    {
        public double left { get; set; }
        public double top { get; set; }
        public double width { get; set; }
        public double height { get; set; }
    }
}
