using Microsoft.Win32;
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace Browser.Utils.SysCommon.Processex
{
    /// <summary>
    /// 电脑硬件和系统信息；读不到时返回空串
    /// </summary>
    public static class ComputerInformationUtil
    {
        private static string Wmi(string query, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        return mo[property]?.ToString() ?? "";
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, $"WMI查询{property}异常：{ex.Message}");
            }
            return "";
        }

        /// <summary>
        /// 操作系统名称，如 Microsoft Windows 10 专业版
        /// </summary>
        public static string GetSystemType()
        {
            var name = Wmi("SELECT Caption FROM Win32_OperatingSystem", "Caption");
            return name == "" ? Environment.OSVersion.VersionString : name;
        }

        public static string GetCpuName()
        {
            return Wmi("SELECT Name FROM Win32_Processor", "Name");
        }

        /// <summary>
        /// 物理内存总量，如 8.00G
        /// </summary>
        public static string GetTotalPhysicalMemory()
        {
            var bytes = Wmi("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem", "TotalPhysicalMemory");
            return long.TryParse(bytes, out var b) ? (b / 1024.0 / 1024 / 1024).ToString("0.00") + "G" : "";
        }

        /// <summary>
        /// 第一块在用网卡的MAC地址，形如 00-FF-41-D0-F3-17
        /// </summary>
        public static string GetMacAddress()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
                return nic == null ? "" : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 主屏分辨率，宽*高
        /// </summary>
        public static string GetSystemResolution()
        {
            try
            {
                var b = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return b.Width + "*" + b.Height;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 默认浏览器的ProgId
        /// </summary>
        public static string GetDefaultWebBrowser()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
                {
                    return key?.GetValue("ProgId")?.ToString() ?? "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
