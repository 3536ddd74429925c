using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Browser.TaxControl.Automation
{
    public class SystemAPIUtil
    {
        public static Process SearchProc(string procName)
        {
            Process[] procList = Process.GetProcessesByName(procName);
            if (procList.Length != 0)
            {
                return procList[0];
            }
            else
            {
                return null;
            }
        }

        public static void RunProc(string proName)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = proName;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = false;
            proc.StartInfo.RedirectStandardInput = false;
            proc.Start();
            return;
        }

        public static IntPtr FindDesktopWidows(string title)
        {
            // Searches top-level windows by exact title with any class, and returns the first
            // match.
            return Win32API.FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, title);
        }

        public static IntPtr EnumChildWindows(IntPtr hParent, string hChildTile)
        {
            IntPtr hChild = IntPtr.Zero;
            var res = Win32API.EnumChildWindows(hParent, (hwnd, lParam) =>
            {
                // Each callback allocates its own buffer and frees it on both exit paths;
                // returning false ends the enumeration at the first match.
                IntPtr temVarEx = Marshal.AllocHGlobal(200);

                Win32API.GetWindowText(hwnd, temVarEx, 200);
                // The text is read as ANSI, so the title comparison only works for titles that
                // come through in the system code page.
                string strResutl = Marshal.PtrToStringAnsi(temVarEx);//把c的字符串转换为c#能够使用的字符串
                if (!String.IsNullOrWhiteSpace(strResutl))
                {
                    if (strResutl == hChildTile)
                    {
                        hChild = hwnd;
                        Marshal.FreeHGlobal(temVarEx);
                        return false;
                    }
                }
                Marshal.FreeHGlobal(temVarEx);
                return true;
            }, 0);
            return hChild;
        }

        public static IntPtr EnumWindows(string title, string className)
        {
            IntPtr hChild = IntPtr.Zero;
            var res1 = Win32API.EnumWindows((hwnd, lParam) =>
            {
                IntPtr temVarEx1 = Marshal.AllocHGlobal(256);

                Win32API.GetWindowText(hwnd, temVarEx1, 256);
                string strResutl1 = Marshal.PtrToStringAnsi(temVarEx1);//把c的字符串转换为c#能够使用的字符串
                if (!String.IsNullOrWhiteSpace(strResutl1))
                {
                    if (strResutl1 == title)
                    {
                        // The class name is read only after the title matches, and both must match
                        // exactly.
                        StringBuilder strClass = new StringBuilder(256);
                        Win32API.GetClassName(hwnd, strClass, 256);
                        if (strClass.ToString() == className)
                        {
                            hChild = hwnd;
                            Marshal.FreeHGlobal(temVarEx1);
                            return false;
                        }

                    }
                }
                Marshal.FreeHGlobal(temVarEx1);
                return true;
            }, 0);
            return hChild;
        }

        /// <summary>   
        /// 等待子窗口显示   
        /// </summary>   
        /// <param name="hParent">父窗口</param>   
        /// <param name="title">子窗口标题</param>   
        /// <param name="timeout">超时</param>   
        /// <returns></returns>   
        public static IntPtr WaitForChildWindowShow(IntPtr hParent, string title, int timeout = 3600)
        {
            IntPtr hChild = IntPtr.Zero;
            while (true)
            {
                hChild = SystemAPIUtil.EnumChildWindows(hParent, title);
                if (IntPtr.Zero != hChild)
                    break;
                Thread.Sleep(2000);
            }
            return hChild;
        }

        /// <summary>   
        /// 等待窗口显示   
        /// </summary>          
        /// <param name="title">标题</param>   
        /// <param name="className">类名</param>
        /// <param name="timeout">超时</param>   
        /// <returns></returns>   
        public static IntPtr WaitForWindowShow(string title,string className, int timeout = 3600)
        {
            IntPtr hChild = IntPtr.Zero;
            while (true)
            {
                hChild = SystemAPIUtil.EnumWindows(title, className);
                if (IntPtr.Zero != hChild)
                    break;
                Thread.Sleep(2000);
            }
            return hChild;
        }
        public static void PostClick(IntPtr hwnd)
        {
            // Down and move are sent synchronously, while the up message is only posted, so this
            // returns before the click is handled.
            Win32API.SendMessage(hwnd, 0x0201, 0, 0);// WM_LBUTTONDOWN
            Win32API.SendMessage(hwnd, 0x0200, 0, 0);// WM_MOUSEMOVE
            Win32API.PostMessage(hwnd, 0x0202, 0, 0);// WM_LBUTTONUP
        }
        /// <summary>
        /// The parameter order is (wParam, lParam), the same order the messages use.
        /// </summary>
        public static void PostClick(IntPtr hwnd, int wParam, int lParam)
        {
            Win32API.SendMessage(hwnd, 0x0201, wParam, lParam);// WM_LBUTTONDOWN
            Win32API.SendMessage(hwnd, 0x0200, wParam, lParam);// WM_MOUSEMOVE
            Win32API.PostMessage(hwnd, 0x0202, wParam, lParam);// WM_LBUTTONUP

        }
        /// <summary>   
        /// 移动鼠标到按钮并点击按钮   
        /// </summary>   
        /// <param name="hwnd"></param>   
        /// <param name="xOffset"></param>   
        /// <param name="yOffset"></param>   
        public static void MoveMouseClick(IntPtr hMainWindow, IntPtr hwnd, int xOffset, int yOffset)
        {
            // The cursor really moves and the window is brought to the front, so this depends on
            // the desktop being visible and unlocked.
            Point pt = Win32API.MoveMouseToRectCenterOffset(hwnd, xOffset, yOffset);
            Win32API.SetForegroundWindow(hMainWindow);
            Win32API.mouse_event(Win32API.MOUSEEVENTF_LEFTDOWN | Win32API.MOUSEEVENTF_LEFTUP, pt.X, pt.Y, 0, 0);
            System.Threading.Thread.Sleep(100);
        }
        /// <summary>   
        /// 移动鼠标到按钮，以按鼠标的左端为基准，并点击按钮   
        /// </summary>   
        /// <param name="hwnd"></param>   
        /// <param name="xOffset"></param>   
        /// <param name="yOffset"></param>   
        public static void MoveMouseClickForTL(IntPtr hMainWindow, IntPtr hwnd, int xOffset, int yOffset)
        {
            Point pt = Win32API.MoveMouseToRectLeftOffset(hwnd, xOffset, yOffset);
            Win32API.SetForegroundWindow(hMainWindow);
            Win32API.mouse_event(Win32API.MOUSEEVENTF_LEFTDOWN | Win32API.MOUSEEVENTF_LEFTUP, pt.X, pt.Y, 0, 0);
            System.Threading.Thread.Sleep(100);
        }
        /// <summary>
        /// 写入文本到编辑框
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="txt"></param>
        public static void WriteText(IntPtr hwnd, string txt)
        {
            StringBuilder sb = new StringBuilder(txt);
            // The StringBuilder is passed as the text pointer; wParam is ignored by WM_SETTEXT.
            Win32API.SendMessage(hwnd, 0x000C, sb.Length, sb);// WM_SETTEXT
        }
    }
}
