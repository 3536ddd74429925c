/*
 * Carries a CSS selector and an IsFocus flag, optionally searched inside listed frames.
 */
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    public class FocusEventCmd : BrowserActionCmd
    {
        public string CssSelector { get; set; }
        public bool IsFocus { get; set; }

        public List<string> InnerFrameList { get; set; }
    }
}
