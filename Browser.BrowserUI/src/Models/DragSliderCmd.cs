/*
 * Carries a slider drag: selector, block width and speed. Its timeout defaults to zero, and an
 * inner frame list is optional.
 */
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    public class DragSliderCmd : BrowserActionCmd
    {
        public string SliderSelector { get; set; }
        public int BlockWidth { get; set; }
        public int Speed { get; set; }
        public int MillisecondsTimeout { get; set; }

        public List<string> InnerFrameList { get; set; }
    }
}
