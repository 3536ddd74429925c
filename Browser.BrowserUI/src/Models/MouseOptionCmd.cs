namespace Browser.BrowserUI.Models
{
    public class MouseOptionCmd : DomElementCmd
    {
        public int X { get; set; }
        public int Y { get; set; }
        public bool IsRight { get; set; }
        /// <summary>
        /// 1 mousedown
        /// 2 mouseup
        /// 4 mouseover
        /// 5 mouseout
        /// 6 mousemove
        /// 7 mousemove relative
        /// </summary>
        public int MouseBehavior { get; set; }
    }
}
