using System;
using System.Runtime.InteropServices;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// 鼠标钩子用到的 Win32 接口
    /// </summary>
    public static class Win32Helper
    {
        public delegate int HookProc(int nCode, int wParam, IntPtr lParam);

        public enum HookType
        {
            WH_MOUSE_LL = 14
        }

        public enum WindowsMessage
        {
            WM_LBUTTONDOWN = 0x0201
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// 低级鼠标钩子的消息结构（MSLLHOOKSTRUCT）
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MouseHookStruct
        {
            public POINT pt;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
