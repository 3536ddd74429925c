/*
 * Locates a DOM element by CSS selector, id or class name, with an optional list of inner frames
 * to search.
 */
using System.Collections.Generic;

namespace Browser.BrowserUI.Models
{
    public class DomElementCmd : BrowserActionCmd
    {
        public string CssSelector { get; set; }
        public string Id { get; set; }
        public string ClassName { get; set; }

        public List<string> InnerFrameList { get; set; }
    }
}
