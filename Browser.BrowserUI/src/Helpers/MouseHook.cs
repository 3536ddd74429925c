using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// Installs a global low-level (WH_MOUSE_LL) mouse hook and reports left-button presses
    /// anywhere on the desktop through _MouseLeftDown.
    /// </summary>
    public class MouseHook
    {
        private int _hMouseHook = 0;
        /// <summary>
        /// Kept in a field so the garbage collector cannot free the callback while native code
        /// still holds it. Being static, it is shared by all instances.
        /// </summary>
        private static Win32Helper.HookProc _mouseHookDelegate = null;
        /// <summary>
        /// 声明MouseDown事件
        /// </summary>
        public event MouseLeftDown _MouseLeftDown;

        public void SetHook()
        {
            _mouseHookDelegate += MouseHookProc;
            var currentModule = Process.GetCurrentProcess().MainModule;
            // Without a main module no hook is installed, so _hMouseHook stays 0 and UnHook does
            // nothing.
            if (currentModule == null)
            {
                return;
            }
            var moduleHandle = Win32Helper.GetModuleHandle(currentModule.ModuleName);
            _hMouseHook = Win32Helper.SetWindowsHookEx((int)Win32Helper.HookType.WH_MOUSE_LL, _mouseHookDelegate, moduleHandle, 0);
        }
        /// <summary>
        /// 设置鼠标左键点击事件
        /// </summary>
        /// <param name="callback"></param>
        public void SetOnMouseLeftDownEvent(MouseLeftDown callback)
        {
            // Replaces any handler set before rather than adding to it.
            _MouseLeftDown = callback;
        }

        /// <summary>
        /// Removes every left-down handler and every hook-delegate entry, printing each method name
        /// to the console. If no left-down handler is set, it returns before touching the hook
        /// delegate.
        /// </summary>
        public void ClearAllEvent()
        {
            if (_MouseLeftDown == null)
            {
                return;
            }
            foreach (var del in _MouseLeftDown.GetInvocationList())
            {

                object lpMethodInfo = del.GetType().GetProperty("Method").GetValue(del, null);
                Console.WriteLine((string)lpMethodInfo.GetType().GetProperty("Name").GetValue(lpMethodInfo, null));
                _MouseLeftDown -= del as MouseLeftDown;
            }
            if (_mouseHookDelegate != null)
            {
                foreach (var del in _mouseHookDelegate.GetInvocationList())
                {

                    object lpMethodInfo = del.GetType().GetProperty("Method").GetValue(del, null);
                    Console.WriteLine((string)lpMethodInfo.GetType().GetProperty("Name").GetValue(lpMethodInfo, null));
                    _mouseHookDelegate -= del as Win32Helper.HookProc;
                }
            }
        }

        public void UnHook()
        {
            // Acts only when a hook was installed. Resetting the handle to 0 makes a second call a
            // no-op.
            if (_hMouseHook != 0)
            {
                ClearAllEvent();
                Win32Helper.UnhookWindowsHookEx(_hMouseHook);
                _hMouseHook = 0;
            }
        }

        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // A negative nCode must be passed on without processing.
            if (nCode < 0)
            {
                return Win32Helper.CallNextHookEx(_hMouseHook, nCode, wParam, lParam);
            }
            else
            {
                // lParam points to native memory, so the data is copied into the managed struct
                // before handlers see it.
                Win32Helper.MouseHookStruct mouseHookStruct = (Win32Helper.MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(Win32Helper.MouseHookStruct));
                if (wParam == (int)Win32Helper.WindowsMessage.WM_LBUTTONDOWN)
                {
                    Console.WriteLine("鼠标点击" );
                    _MouseLeftDown?.Invoke(mouseHookStruct);
                }
            }
            // The event is always passed on, so other hooks and the target window still receive
            // the click.
            return Win32Helper.CallNextHookEx(_hMouseHook, nCode, wParam, lParam);
        }
        public delegate void MouseLeftDown(Win32Helper.MouseHookStruct hookData);
    }
}
