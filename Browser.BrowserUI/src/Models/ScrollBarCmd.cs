/*
 * Carries a scroll type, X and Y values and an optional element selector, optionally searched
 * inside listed frames.
 */
using Browser.BrowserCore.Extensions;
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    public class ScrollBarCmd : BrowserActionCmd
    {
        public ScrollType ScrollType { get; set; }
        public int X { get; set; }
        public int Y { get; set; }

        public string Selector { get; set; }

        public List<string> InnerFrameList { get; set; }
    }
}
