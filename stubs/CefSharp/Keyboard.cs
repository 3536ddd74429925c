// A plain stand-in for CefSharp (the Chromium renderer): the keyboard hook. The stand-in passes the
// keys its blank control receives to it.
using System;

namespace CefSharp
{
    public enum KeyType { RawKeyDown, KeyDown, KeyUp, Char }

    [Flags]
    public enum CefEventFlags : uint { None = 0, ShiftDown = 1 << 1, ControlDown = 1 << 2, AltDown = 1 << 3 }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);

        bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }
}
