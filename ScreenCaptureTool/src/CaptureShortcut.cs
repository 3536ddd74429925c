/*
 * Pairs one key with a set of modifier keys; the constructor sets both, and either can be
 * reassigned later.
 */
using System.Windows.Input;

namespace ScreenCaptureTool
{
    public class CaptureShortcut
    {
        public Key MKey { get; set; }

        public ModifierKeys MModifiers { get; set; }

        public CaptureShortcut(Key key, ModifierKeys modifiers)
        {
            MKey = key;
            MModifiers = modifiers;
        }
    }
}
