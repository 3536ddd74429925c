/*
 * Carries a value for the element matching a CSS selector. Flags choose event or jQuery
 * assignment, and inner frames are optional.
 */
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    public class SetDomValueCmd : BrowserActionCmd
    {
        public string CssSelector { get; set; }
        public bool ByEvent { get; set; }
        public bool ByJquery { get; set; }
        public string Value { get; set; }

        public List<string> InnerFrameList { get; set; }
    }
}
