/*
 * Carries a CSS selector and tag name for listing elements, optionally inside listed frames.
 */
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    public class TagDomListCmd : BrowserActionCmd
    {
        public string CssSelector { get; set; }
        public string TagName { get; set; }

        public List<string> InnerFrameList { get; set; }
    }
}
