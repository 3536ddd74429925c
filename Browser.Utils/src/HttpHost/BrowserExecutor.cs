/*
 * Makes sure a named browser process is running, starting it from the working directory when it is
 * not. CheckBrowser asks LocalRobotHealthCheck whether ProcessUtil finds a process with that name,
 * and only on -1 calls RunBrowser, which looks for "<name>.exe" and passes it to
 * ProcessUtil.StartProcess.
 */
using Browser.Utils.SysCommon;

using System;
using System.IO;


using System.Threading;

namespace Browser.Utils.HttpHost
{
    /// <summary>
    /// 提供浏览器检测响应的方法
    /// </summary>
    public class BrowserExecutor
    {
        /// <summary>
        /// Returns 0 when the process already runs, otherwise RunBrowser's result.
        /// </summary>
        public static int CheckBrowser(string browserName)
        {
            var err = LocalRobotHealthCheck(browserName);
            if (err == -1)
            {
               return RunBrowser(browserName);
            }
            return 0;
        }

        public static int LocalRobotHealthCheck(string browserName)
        {
            var isRunning = ProcessUtil.Exist(browserName);
            if (!isRunning)
            {
                LogManager.WriteLogEx(LOGLEVEL.INFOR, $"财税浏览器未启动。");
                return -1;
            }

            return 0;
        }

        public static int RunBrowser(string browserName, string args = "")
        {
            try
            {
                Thread.Sleep(10);
                // The path follows the current working directory: for "Foo" the file sought is
                // "<cwd>\Foo.exe".
                var extract = Path.Combine(Directory.GetCurrentDirectory(), browserName + ".exe");
                var exists = File.Exists(extract);
                if (!exists)
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, $"RunBrowser =>{extract}不存在");
                    return -1;
                }
                LogManager.WriteLogEx(LOGLEVEL.INFOR, $"RunBrowser =>{extract}");
                // A missing file or any exception gives -1; otherwise StartProcess's own return
                // value is passed on.
                return ProcessUtil.StartProcess(extract, args);
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, $"RunBrowser异常 =>{ex.Message}{ex.StackTrace}");
                return -1;
            }

        }
    }
}
