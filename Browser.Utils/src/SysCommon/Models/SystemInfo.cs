using Browser.Utils.SysCommon.Processex;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Browser.Utils.SysCommon.Models
{
    /// <summary>
    /// 系统信息
    /// </summary>
    public static class SystemInfo
    {
        [DllImport("user32.dll")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public static string SystemVer => ComputerInformationUtil.GetSystemType();

        /// <summary>
        /// 本机MAC地址
        /// </summary>
        public static string MacAddress => ComputerInformationUtil.GetMacAddress();

        /// <summary>
        /// 当前进程占用的 (GDI对象数, USER对象数, 句柄数)；读不到的为-1
        /// </summary>
        public static Tuple<int, int, int> GetCurrentWindowsResource()
        {
            var process = Process.GetCurrentProcess();
            int gdi = -1, user = -1;
            try
            {
                gdi = GetGuiResources(process.Handle, 0);
                user = GetGuiResources(process.Handle, 1);
            }
            catch (Exception)
            {
            }
            return Tuple.Create(gdi, user, process.HandleCount);
        }
    }
}
