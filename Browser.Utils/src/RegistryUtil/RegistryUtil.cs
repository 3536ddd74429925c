using Browser.Utils.SysCommon;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace Browser.Utils.RegistryUtil
{
    /// <summary>
    /// 注册表工具
    /// </summary>
    public static class RegistryUtil
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string UninstallKey32 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// 每个线程消息队列上限 USERPostMessageLimit（用于日志）
        /// </summary>
        public static string GetUSERPostMessageLimit()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows"))
            {
                return "USERPostMessageLimit=" + key?.GetValue("USERPostMessageLimit");
            }
        }

        /// <summary>
        /// 已安装程序：名称 → 安装目录
        /// </summary>
        public static Dictionary<string, string> FindInstallationPathAll()
        {
            var result = new Dictionary<string, string>();
            foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (var path in new[] { UninstallKey, UninstallKey32 })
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
                                var displayName = sub?.GetValue("DisplayName")?.ToString();
                                if (!string.IsNullOrEmpty(displayName) && !result.ContainsKey(displayName))
                                {
                                    result[displayName] = sub.GetValue("InstallLocation")?.ToString() ?? "";
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 开机自启：on 为 true 时写入当前用户的 Run 项，否则删除
        /// </summary>
        public static void SelfRunning(bool on, string name, string exePath)
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RunKey))
                {
                    if (on)
                    {
                        key.SetValue(name, "\"" + exePath + "\"");
                    }
                    else if (key.GetValue(name) != null)
                    {
                        key.DeleteValue(name);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "设置开机自启异常：" + ex.Message);
            }
        }
    }
}
