using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Browser.Utils.PCApi
{
    /// <summary>
    /// 窗口查找与操作
    /// </summary>
    public static class WindowHelper
    {
        private const int WM_CLOSE = 0x0010;
        private const int BM_CLICK = 0x00F5;

        /// <summary>
        /// 进程各线程的顶层窗口
        /// </summary>
        public static IEnumerable<IntPtr> EnumerateProcessWindowHandles(int processId)
        {
            var handles = new List<IntPtr>();
            foreach (ProcessThread thread in Process.GetProcessById(processId).Threads)
            {
                User32.EnumThreadWindows(thread.Id, (hWnd, lParam) => { handles.Add(hWnd); return true; }, IntPtr.Zero);
            }
            return handles;
        }

        /// <summary>
        /// 标题为 windowTitle 的顶层窗口（默认为 properties.pdf 的属性窗口）
        /// </summary>
        public static IEnumerable<IntPtr> EnumerateProcessWindowHandles(string windowTitle = "properties.pdf 属性")
        {
            var handles = new List<IntPtr>();
            User32.EnumWindows((hWnd, lParam) =>
            {
                if (GetText(hWnd) == windowTitle)
                {
                    handles.Add(hWnd);
                }
                return true;
            }, IntPtr.Zero);
            return handles;
        }

        /// <summary>
        /// 点击 parent 下文本为 buttonText 的按钮，返回按钮句柄，找不到为 IntPtr.Zero
        /// </summary>
        public static IntPtr ClickWindow(IntPtr parent, string buttonText)
        {
            var button = User32.FindWindowEx(parent, IntPtr.Zero, null, buttonText);
            if (button != IntPtr.Zero)
            {
                User32.SendMessage(button, BM_CLICK, IntPtr.Zero, IntPtr.Zero);
            }
            return button;
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return User32.SetForegroundWindow(hWnd);
        }

        public static void CloseWindow(IntPtr hWnd)
        {
            User32.SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        private static string GetText(IntPtr hWnd)
        {
            var sb = new StringBuilder(256);
            User32.GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }
    }
}
