/*
 * Carries a screenshot request for a located DOM element, with integer left, top, right and bottom
 * values.
 */
namespace Browser.BrowserUI.Models
{
    public class CaptureDomCmd : DomElementCmd
    {
        public int DLeft { get; set; }
        public int DTop { get; set; }
        public int DRight { get; set; }
        public int DBottom { get; set; }
    }
}
