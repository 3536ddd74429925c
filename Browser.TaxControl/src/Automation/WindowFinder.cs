using System;

namespace Browser.TaxControl.Automation
{
    public class WindowFinder
    {
        public static WindowFind Find(IntPtr hwnd)
        {
            return new WindowFind(hwnd);
        }
    }

    /// <summary>
    /// A mutable cursor: each Next or Child call replaces the stored handle, so a chain returns
    /// IntPtr.Zero once any step finds no window.
    /// </summary>
    public class WindowFind
    {
        private IntPtr hwnd = IntPtr.Zero;
        public WindowFind(IntPtr hwnd)
        {
            this.hwnd = hwnd;
        }
        public WindowFind Next()
        {
            hwnd = Win32API.GetWindow(hwnd, GetWindowCmd.GW_HWNDNEXT);
            return this;
        }
        public WindowFind Child()
        {
            hwnd = Win32API.GetWindow(hwnd, GetWindowCmd.GW_CHILD);
            return this;
        }
        public IntPtr Result
        {
            get
            {
                return hwnd;
            }
        }
    }
}
