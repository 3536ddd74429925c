using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Browser.Utils.SysCommon
{
    /// <summary>
    /// 日志工具：按天写入程序目录下 Logger\进程名_yyyy-MM-dd.log
    /// </summary>
    public class LogManager
    {
        private static object WriterLocker = new object();

        /// <summary>
        /// The current file is "prefix_yyyy-MM-dd.log"; the prefix defaults to
        /// Logger\&lt;process name&gt; under the exe folder.
        /// </summary>
        private static string logPrefix;

        /// <summary>
        /// 日志路径。设置时给前缀（如 ...\Logger\Browser.Update），读取时返回当天的日志文件
        /// </summary>
        public static string LogPath
        {
            get
            {
                if (logPrefix == null)
                {
                    logPrefix = Path.Combine(ProcessUtil.GetCurExePath(), "Logger", Process.GetCurrentProcess().ProcessName);
                }
                string logPath = logPrefix + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                string parentPath = Path.GetDirectoryName(Path.GetFullPath(logPath));
                if (!Directory.Exists(parentPath))
                {
                    Directory.CreateDirectory(parentPath);
                }
                return logPath;
            }
            set
            {
                logPrefix = value;
            }
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="logLevel">日志类型</param>
        /// <param name="msg">日志内容</param>
        public static void WriteLogEx(LOGLEVEL logLevel, string msg)
        {
            Write(logLevel, msg);
        }

        /// <summary>
        /// 按等级写日志
        /// </summary>
        public static void WriteLevelLog(LOGLEVEL logLevel, string msg)
        {
            Write(logLevel, msg);
        }

        /// <summary>
        /// 写错误日志
        /// </summary>
        public static void Error(string msg, Exception ex = null)
        {
            Write(LOGLEVEL.ERROR, ex == null ? msg : msg + ex.Message + ex.StackTrace);
        }

        /// <summary>
        /// 写信息日志
        /// </summary>
        public static void Info(string msg)
        {
            Write(LOGLEVEL.INFO, msg);
        }

        /// <summary>
        /// 写异常日志，ind 为内部异常的层数（0 只写最外层）
        /// </summary>
        public static void WriteException(LOGLEVEL logLevel, string msg, Exception ex, int ind = 0)
        {
            string detail = ex == null ? "" : ex.Message + ex.StackTrace;
            Exception inner = ex?.InnerException;
            for (int i = 0; i < ind && inner != null; i++, inner = inner.InnerException)
            {
                detail += Environment.NewLine + "InnerException：" + inner.Message + inner.StackTrace;
            }
            Write(logLevel, msg + detail);
        }

        // Every public method calls this directly, so the caller to report is always frame 2.
        private static void Write(LOGLEVEL logLevel, string msg)
        {
            // OFF suppresses the write entirely.
            if (logLevel == LOGLEVEL.OFF)
            {
                return;
            }
            try
            {
                string info = GetStackInfo();
                lock (WriterLocker)
                {
                    File.AppendAllText(LogPath, "[" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "]" + "[" + logLevel.ToString() + "]" + info + msg + Environment.NewLine);
                }
            }
            catch (Exception exc)
            {
                // Logging failures are swallowed so that writing a log never throws into the
                // caller.
                string errMsg = exc.Message;
            }
        }

        /// <summary>
        /// 获取方法栈信息
        /// </summary>
        private static string GetStackInfo()
        {
            StackTrace ss = new StackTrace();
            MethodBase mb = ss.FrameCount > 3 ? ss.GetFrame(3).GetMethod() : null;
            if (mb == null)
            {
                return "";
            }
            return "[" + mb.ReflectedType?.FullName + "][" + mb.Name + "]:";
        }
    }
}
