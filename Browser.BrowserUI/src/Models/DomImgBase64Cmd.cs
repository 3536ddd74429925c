/*
 * Carries an image selector and extension for a Base64 request. MillisecondsTimeout defaults to
 * 30000, and an inner frame list is optional.
 */
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    public class DomImgBase64Cmd : BrowserActionCmd
    {
        public string ImgSelector { get; set; }
        public string Imgext { get; set; }
        public int MillisecondsTimeout { get; set; } = 30000;

        public List<string> InnerFrameList { get; set; }
    }
}
