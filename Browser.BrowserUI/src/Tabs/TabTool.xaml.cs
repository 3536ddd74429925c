/*
 * A XAML-backed user control whose ToolPanel holds child user controls that callers add after
 * construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace Browser.BrowserUI.Tabs
{
    /// <summary>
    /// Interaction logic for TabTool.xaml
    /// </summary>
    public partial class TabTool : Controls.ExtensibleUserControl
    {
        public TabTool()
        {
            InitializeComponent();
        }

        public void AddToPanel(UserControl control)
        {
            // Appends at the end, so the panel's order follows the order of the calls.
            ToolPanel.Children.Add(control);
        }
    }
}
