/*
 * Base control that exposes a CloseClick callback for its owner to assign.
 */
using System;
using System.Windows.Controls;

namespace Browser.BrowserUI.Controls
{
    public class CloseUserControl : UserControl
    {
        public Action CloseClick;
    }
}
