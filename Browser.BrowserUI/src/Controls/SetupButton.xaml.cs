/*
 * Button-like control whose caption and left-press handler are supplied by its creator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// Interaction logic for SetupButton.xaml
    /// </summary>
    public partial class SetupButton : UserControl
    {
        public SetupButton(string text,MouseButtonEventHandler mouseLeftClick)
        {
            InitializeComponent();
            btn.Text = text;
            // Attached to MouseLeftButtonDown, so the handler fires on press, not on release.
            btn.MouseLeftButtonDown += mouseLeftClick;
        }
    }
}
