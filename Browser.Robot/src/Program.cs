using Browser.Robot.HttpHost;
using Browser.Utils.Proc;
using Browser.Utils.SysCommon;
using System;
using System.IO;

namespace Browser.Robot
{
    static class Program
    {
        /// <summary>
        /// 本地服务：单实例，在 Browser.ini [Robot] Url:Port（默认 http://127.0.0.1:58242）上提供 HTTP 接口，直到 /FstpRPA/Stop
        /// </summary>
        static void Main(string[] args)
        {
            if (!SingleInstance.CreateMutex("Browser.Robot20220926"))
            {
                LogManager.WriteLogEx(LOGLEVEL.INFO, "Robot重复启动，退出...");
                return;
            }
            try
            {
                var ini = Path.Combine(ProcessUtil.GetCurExePath(), "Browser.ini");
                var url = ini.GetStringValue("Robot", "Url", "http://127.0.0.1");
                var port = int.Parse(ini.GetStringValue("Robot", "Port", "58242"));
                SingleRPAHost.Run(url, port);
                LogManager.WriteLogEx(LOGLEVEL.INFO, "Robot已停止");
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "Robot启动异常：" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SingleInstance.ReleaseMutex();
            }
        }
    }
}
