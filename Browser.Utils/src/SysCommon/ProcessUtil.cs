using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Browser.Utils.SysCommon
{
    /// <summary>
    /// 进程工具
    /// </summary>
    public static class ProcessUtil
    {
        /// <summary>
        /// 当前程序所在目录（不带结尾的分隔符）
        /// </summary>
        public static string GetCurExePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        /// <summary>
        /// 当前程序的完整文件名
        /// </summary>
        public static string GetCurExeFileFullName()
        {
            return Assembly.GetEntryAssembly()?.Location ?? Process.GetCurrentProcess().MainModule.FileName;
        }

        /// <summary>
        /// 主程序目录：子程序（Update 等）所在目录的上一级
        /// </summary>
        public static string GetMainExePath()
        {
            return Directory.GetParent(GetCurExePath()).FullName;
        }

        /// <summary>
        /// 进程是否存在（名称可带 .exe）
        /// </summary>
        public static bool Exist(string processName, bool isLog = true)
        {
            var count = SameProcessSum(processName);
            if (isLog)
            {
                LogManager.WriteLogEx(LOGLEVEL.DEBUG, $"进程{processName}数量：{count}");
            }
            return count > 0;
        }

        /// <summary>
        /// 同名进程数
        /// </summary>
        public static int SameProcessSum(string processName)
        {
            return Process.GetProcessesByName(TrimExe(processName)).Length;
        }

        /// <summary>
        /// 结束同名的所有进程
        /// </summary>
        public static void Kill(string processName)
        {
            foreach (var p in Process.GetProcessesByName(TrimExe(processName)))
            {
                try
                {
                    p.Kill();
                    p.WaitForExit(3000);
                }
                catch (Exception ex)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, $"结束进程{processName}异常：{ex.Message}");
                }
            }
        }

        /// <summary>
        /// 启动程序，成功返回0，失败返回-1
        /// </summary>
        /// <param name="fileName">程序路径</param>
        /// <param name="args">启动参数</param>
        /// <param name="isHidden">隐藏窗口</param>
        /// <param name="isRunAs">以管理员身份运行</param>
        /// <param name="useShellExecute">使用外壳启动</param>
        public static int StartProcess(string fileName, string args, bool isHidden = false, bool isRunAs = false, bool useShellExecute = true)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, $"StartProcess =>{fileName}不存在");
                    return -1;
                }
                var info = new ProcessStartInfo(fileName, args ?? "")
                {
                    WorkingDirectory = Path.GetDirectoryName(fileName),
                    UseShellExecute = useShellExecute || isRunAs,
                };
                if (isHidden)
                {
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.CreateNoWindow = true;
                }
                if (isRunAs)
                {
                    info.Verb = "runas";
                }
                Process.Start(info);
                return 0;
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, $"StartProcess =>{fileName}启动异常：{ex.Message}");
                return -1;
            }
        }

        private static string TrimExe(string processName)
        {
            return processName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? processName.Substring(0, processName.Length - 4) : processName;
        }
    }
}
