using System;
using System.Runtime.InteropServices;

namespace ScreenCaptureTool
{
    /// <summary>
    /// user32/gdi32 调用
    /// </summary>
    public static class Win32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(int hdc, int nIndex);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [StructLayout(LayoutKind.Sequential)]
        struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        static extern IntPtr WindowFromPoint(POINT point);

        public static IntPtr WindowFromPoint(int x, int y)
        {
            return WindowFromPoint(new POINT { X = x, Y = y });
        }
    }
}
