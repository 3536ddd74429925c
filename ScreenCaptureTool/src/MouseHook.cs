using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ScreenCaptureTool
{
    /// <summary>
    /// 全局鼠标钩子（WH_MOUSE_LL）：每条鼠标消息以屏幕坐标和滚轮增量发出 MHookEvent
    /// </summary>
    public class MouseHook
    {
        public delegate void MHookEventHandler(object sender, MHookEventArgs e);

        public event MHookEventHandler MHookEvent;

        const int WH_MOUSE_LL = 14;
        const int WM_MOUSEWHEEL = 0x020A;

        delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        struct MSLLHOOKSTRUCT
        {
            public int X;
            public int Y;
            public int MouseData;
            public int Flags;
            public int Time;
            public IntPtr ExtraInfo;
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        static extern IntPtr GetModuleHandle(string lpModuleName);

        // Kept in a field so the collector does not free the delegate while Windows still calls it.
        readonly HookProc hookProc;
        IntPtr hHook = IntPtr.Zero;

        public MouseHook()
        {
            hookProc = HookCallback;
        }

        public void SetHook()
        {
            try
            {
                if (hHook != IntPtr.Zero) { return; }
                hHook = SetWindowsHookEx(WH_MOUSE_LL, hookProc, GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
                if (hHook == IntPtr.Zero)
                {
                    LogManager.Error("设置鼠标钩子失败：" + Marshal.GetLastWin32Error());
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("设置鼠标钩子异常", ex);
            }
        }

        public void UnLoadHook()
        {
            if (hHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hHook);
                hHook = IntPtr.Zero;
            }
        }

        IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var data = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                int wheel = wParam.ToInt32() == WM_MOUSEWHEEL ? (short)(data.MouseData >> 16) : 0;
                MHookEvent?.Invoke(this, new MHookEventArgs(data.X, data.Y, wheel));
            }
            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }
    }
}
