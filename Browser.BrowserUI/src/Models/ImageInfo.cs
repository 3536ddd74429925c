namespace Browser.BrowserUI.Models
{
    /// <summary>
    /// 图片信息
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// 图片高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 图片宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 快照保存地址
        /// </summary>
        public string ImgFile { get; set; }
        /// <summary>
        /// 图片的base64字符串
        /// </summary>
        public string ImgBase64 { get; set; }
    }
}
