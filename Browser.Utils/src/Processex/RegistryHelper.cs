using Microsoft.Win32;

namespace Browser.Utils.Processex
{
    public static class RegistryHelper
    {
        /// <summary>
        /// 卸载列表中是否有 DisplayName 为 displayName 的程序；version 不为 null 时还要求 DisplayVersion 相同
        /// </summary>
        public static bool CheckInstalled(string displayName, string version)
        {
            foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (var path in new[] { @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall" })
                {
                    using (var key = root.OpenSubKey(path))
                    {
                        if (key == null)
                        {
                            continue;
                        }
                        foreach (var name in key.GetSubKeyNames())
                        {
                            using (var sub = key.OpenSubKey(name))
                            {
                                if (sub?.GetValue("DisplayName")?.ToString() == displayName
                                    && (version == null || sub.GetValue("DisplayVersion")?.ToString() == version))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
