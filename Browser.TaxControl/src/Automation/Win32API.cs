using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace Browser.TaxControl.Automation
{
    /// <summary>
    /// GetWindow 的查找方式
    /// </summary>
    public enum GetWindowCmd : uint
    {
        GW_HWNDNEXT = 2,
        GW_CHILD = 5
    }

    /// <summary>
    /// user32 窗口、消息与鼠标接口
    /// </summary>
    public static class Win32API
    {
        public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const int MOUSEEVENTF_LEFTUP = 0x0004;

        public delegate bool EnumWindowsProc(IntPtr hwnd, int lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetWindow(IntPtr hWnd, GetWindowCmd uCmd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, int lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern int GetWindowText(IntPtr hWnd, IntPtr lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, StringBuilder lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int X, int Y);

        /// <summary>
        /// 鼠标移到窗口中心加偏移处，返回该点
        /// </summary>
        public static Point MoveMouseToRectCenterOffset(IntPtr hwnd, int xOffset, int yOffset)
        {
            GetWindowRect(hwnd, out RECT rect);
            Point pt = new Point((rect.Left + rect.Right) / 2 + xOffset, (rect.Top + rect.Bottom) / 2 + yOffset);
            SetCursorPos(pt.X, pt.Y);
            return pt;
        }

        /// <summary>
        /// 鼠标移到窗口左上角加偏移处，返回该点
        /// </summary>
        public static Point MoveMouseToRectLeftOffset(IntPtr hwnd, int xOffset, int yOffset)
        {
            GetWindowRect(hwnd, out RECT rect);
            Point pt = new Point(rect.Left + xOffset, rect.Top + yOffset);
            SetCursorPos(pt.X, pt.Y);
            return pt;
        }
    }
}
