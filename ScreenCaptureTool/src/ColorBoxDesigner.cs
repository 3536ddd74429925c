/*
 * Keeps the control from being resized in the Windows Forms designer by removing the four
 * edge-sizeable flags from the base selection rules; any other base flags stay.
 */
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ScreenCaptureTool
{
    public class ColorBoxDesigner : ControlDesigner
    {
        public override SelectionRules SelectionRules
        {
            get
            {
                return base.SelectionRules & ~SelectionRules.BottomSizeable
                    & ~SelectionRules.TopSizeable
                    & ~SelectionRules.LeftSizeable
                    & ~SelectionRules.RightSizeable;
            }
        }
    }
}
