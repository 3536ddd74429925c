/*
 * Appends timestamped, level-tagged lines to a single log file, serializing writes with a static
 * lock and swallowing write failures so logging never throws into callers. The LogPath getter
 * recreates a missing directory or file before each write. WriteLogEx filters and formats, and the
 * Debug/Info/Error overloads and WriteException all feed it, while WriteLog writes raw text.
 * ClearLogForDays deletes files by the yyyy-MM-dd date in their names, using DateTimeParseExact
 * and DateDiff.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Timers;
using System.Text.RegularExpressions;

namespace ScreenCaptureTool
{
    /// <summary>
    /// 日志记录帮助类
    /// </summary>
    public class LogManager
    {
        /// <summary>
        /// 具体进程名称
        /// </summary>
        public static string ProcessName { set; get; }

        /// <summary>
        /// 写日志锁
        /// </summary>
        private static object WriterLocker = new object();

        /// <summary>
        /// debug级别日志是否显示（默认false）
        /// </summary>
        public static bool ShowDebug { get; set; } = false;

        /// <summary>
        /// 是否记录进程日志（默认开启）
        /// </summary>
        public static bool ProcessIsLog { get; set; } = true;

        /// <summary>
        /// 通用日志分割行
        /// </summary>
        public static string Line2Separator = "===================={0}==========================================================================================";
        public static string Line1Separator = "--------------------{0}------------------------------------------------------------------------------------------";

        /// <summary>
        /// 日志文件全路径
        /// （如果目录文件不存在，则先自动创建文件路径和目录，再写入log文件）
        /// </summary>
        private static string logPath = Directory.GetCurrentDirectory() + @"\ScreenCut_" + DateTime.Now.ToString("yyyyMMdd") + ".nlog";
        /// <summary>
        /// The date in the name is taken once, at type initialization or in the setter, so a
        /// process running past midnight keeps writing to the earlier day's file.
        /// </summary>
        public static string LogPath
        {
            get
            {
                // GetFullPath resolves a relative path against the current directory, so a bare
                // file name still yields a parent directory to check.
                string fileName = Path.GetFullPath(logPath);
                string dir = Path.GetDirectoryName(fileName);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!File.Exists(logPath))
                {
                    // Create returns an open stream; closing it at once leaves an empty file and
                    // releases the handle for the append that follows.
                    File.Create(logPath).Close();
                }

                return logPath;
            }
            set
            {
                string dataStr = DateTime.Now.ToString("yyyy-MM-dd");
                // The value is a path prefix, not a file name: "logs\app" becomes logs\app_ plus
                // the current yyyy-MM-dd date and .log.
                logPath = value + "_" + dataStr + ".log";

                string fileName = Path.GetFullPath(logPath);
                string dir = Path.GetDirectoryName(fileName);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (!File.Exists(logPath))
                {
                    File.Create(logPath).Close();
                }
            }
        }

        /// <summary>
        /// 写日志（供其它模块使用，易理解为推荐此方法）
        /// </summary>
        /// <param name="msg"></param>
        public static void WriteLog(string msg)
        {
            // Unlike WriteLogEx, this writes msg verbatim with no timestamp or caller prefix and
            // ignores ShowDebug and ProcessIsLog.
            try
            {
                // The lock serializes threads within this process only; another process writing
                // the same file is not coordinated.
                lock (WriterLocker)
                {
                    string logFile = LogPath;
                    StreamWriter sw;
                    // The LogPath getter has just created the file if it was absent, so CreateText
                    // is reached only if the file disappears between the two calls.
                    if (File.Exists(logFile))
                    {
                        sw = File.AppendText(logFile);
                    }
                    else
                    {
                        sw = File.CreateText(logFile);
                    }
                    sw.WriteLine(msg);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Any I/O failure is dropped here: the line is lost and the caller never sees an
                // exception.
                string em = ex.Message;
            }

        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="logLevel">日志级别（）</param>
        /// <param name="msg">日志消息</param>
        public static void WriteLogEx(LOGLEVEL logLevel, string msg)
        {
            // The filters run before the lock is taken: OFF is never written, DEBUG only when
            // ShowDebug is set, and nothing at all when ProcessIsLog is false.
            if (logLevel == LOGLEVEL.OFF) { return; }
            if (logLevel == LOGLEVEL.DEBUG && !ShowDebug) { return; }
            if (!ProcessIsLog) { return; }//不记录进程日志

            try
            {
                lock (WriterLocker)
                {
                    string logFile = LogPath;

                    StreamWriter sw;
                    if (File.Exists(logFile))
                    {
                        sw = File.AppendText(logFile);
                    }
                    else
                    {
                        sw = File.CreateText(logFile);
                    }
                    // GetStackInfo must be called directly from WriteLogEx because it reads a
                    // fixed stack depth; calling it through another helper would name the wrong
                    // method.
                    string si = GetStackInfo();
                    string pid = "";
                    string tid = "";
                    try
                    {
                        pid = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
                        tid = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();
                    }
                    catch { }
                    // With ProcessName "Cap", process id 1200 and thread 5 the prefix is
                    // [Cap-1200.THREAD5]; without a name it is [1200.THREAD5].
                    string pid_tid = string.IsNullOrWhiteSpace(ProcessName) ? "[" + pid + ".THREAD" + tid + "]" : "[" + ProcessName + "-" + pid + ".THREAD" + tid + "]";
                    // A full line reads [yyyy/MM/dd
                    // HH:mm:ss][INFO][prefix][Namespace.Class][Method]:msg.
                    sw.WriteLine("[" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "][" + logLevel.ToString() + "]" + pid_tid + si + msg);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                string em = ex.Message;
            }
        }

        /// <summary>
        /// 写异常日志
        /// </summary>
        /// <param name="logLevel">日志级别（）</param>
        /// <param name="msg">日志消息</param>
        public static void WriteException(LOGLEVEL logLevel, string msg, Exception ex, int ind = 0)
        {
            if (ex.InnerException != null)
            {
                // ind counts unwrapped inner exceptions: calls with ind 0, 1 and 2 recurse, so an
                // exception with five nested inners yields one entry covering the outer and first
                // three inners, dropping the rest.
                if (ind++ < 3)//防止某个异常是循环异常，为避免刷爆日志，只循环输出三级
                {
                    // Each level's message and stack trace are folded into msg, so the whole chain
                    // reaches WriteLogEx in a single call as one entry.
                    WriteException(logLevel, msg + "：" + ex.Message + ex.StackTrace + "\r\nInnerException：", ex.InnerException, ind);
                    return;
                }
            }
            WriteLogEx(logLevel, msg + ex.Message + ex.StackTrace);
        }

        /// <summary>
        /// Debug级别日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Debug(string msg)
        {
            // Through these wrappers the stack frame GetStackInfo reads is the wrapper itself, so
            // the tag names LogManager rather than the original caller.
            LogManager.WriteLogEx(LOGLEVEL.DEBUG, msg);
        }

        /// <summary>
        /// Info级别日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Info(string msg)
        {
            LogManager.WriteLogEx(LOGLEVEL.INFO, msg);
        }

        /// <summary>
        /// Error日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Error(string msg)
        {
            LogManager.WriteLogEx(LOGLEVEL.ERROR, msg);
        }


        /// <summary>
        /// Debug级别异常日志
        /// </summary>
        /// <param name="msg">日志消息</param>
        public static void Debug(string msg, Exception ex)
        {
            // Entries logged this way are tagged with LogManager and WriteException, the method
            // that calls WriteLogEx.
            WriteException(LOGLEVEL.DEBUG, msg, ex); ;
        }

        /// <summary>
        /// Info级别日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Info(string msg, Exception ex)
        {
            WriteException(LOGLEVEL.INFO, msg, ex);
        }

        /// <summary>
        /// Error日志
        /// </summary>
        /// <param name="msg"></param>
        public static void Error(string msg, Exception ex)
        {
            WriteException(LOGLEVEL.ERROR, msg, ex); ;
        }




        /// <summary>
        /// 按日期清日志
        /// </summary>
        /// <param name="days">保留天数</param>
        /// <param name="ProcessName">进程名称</param>
        public static void ClearLogForDays(int days, string ProcessName = "")
        {
            // Negative days becomes 1, but 0 passes through and makes every file dated today or
            // earlier eligible for deletion.
            days = days < 0 ? 1 : days;
            string logStoreDir = System.IO.Path.GetDirectoryName(logPath);
            LogManager.WriteLogEx(LOGLEVEL.INFO, "开始清除" + days.ToString() + "天前的日志");
            try
            {
                if (!Directory.Exists(logStoreDir))
                {
                    LogManager.WriteLogEx(LOGLEVEL.ERROR, "目录" + logStoreDir + "不存在");
                    return;
                }
                string[] logFileList = Directory.GetFiles(logStoreDir);
                for (int i = 0; i < logFileList.Length; i++)
                {
                    // The ProcessName parameter hides the static property, and the test is a
                    // substring match on the full path, directory part included.
                    if (string.IsNullOrWhiteSpace(ProcessName) || logFileList[i].Contains(ProcessName))//如果进程名称为空，或者进程在日志名称中包含该进程
                    {
                        string logFileName = Path.GetFileNameWithoutExtension(logFileList[i]);
                        // Only a yyyy-MM-dd date, as the LogPath setter writes, is recognised; the
                        // default yyyyMMdd name fails to parse, gets an INFO line, and is kept.
                        Regex r = new Regex(@"\d{4}-\d{2}-\d{2}");
                        DateTime? logDateTime = LogManager.DateTimeParseExact(r.Match(logFileName).Value);
                        // A file dated three days before today gives DateDiff 3: it is deleted
                        // when days is 3 or less and kept when days is 4.
                        if (logDateTime != null && DateDiff(logDateTime.Value, DateTime.Now) >= days)
                        {
                            File.Delete(logFileList[i]);
                            LogManager.WriteLogEx(LOGLEVEL.INFO, "已删除：" + logFileList[i]);
                        }

                    }
                }
                LogManager.WriteLogEx(LOGLEVEL.INFO, "结束清除日志");

            }
            catch (Exception ex)
            {
                // A failure such as a locked file ends the scan early; remaining files are left
                // and the error is logged at INFO level.
                LogManager.WriteLogEx(LOGLEVEL.INFO, "清除日志异常" + ex.Message);
            }
        }

        //这个方法计算StartTime和EndTime的天数差（不足一天按一天算）
        public static int DateDiff(DateTime StartTime, DateTime EndTime)
        {
            // Round-tripping through the current culture's short date drops the time of day, so
            // 23:00 one day to 01:00 the next gives 1, not 0.
            DateTime start = Convert.ToDateTime(StartTime.ToShortDateString());
            DateTime end = Convert.ToDateTime(EndTime.ToShortDateString());
            TimeSpan ts = end.Subtract(start);

            // The result is end minus start, so it is negative when StartTime falls on a later
            // date.
            return ts.Days;
        }

        public static DateTime? DateTimeParseExact(string stime, string format = "yyyy-MM-dd")
        {
            try
            {
                // A fixed en-US culture keeps the parse independent of the machine's regional
                // settings.
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                return DateTime.ParseExact(stime, format, ci);
            }
            catch
            {
                // Any parse failure is logged at INFO and reported as null instead of thrown.
                WriteLogEx(LOGLEVEL.INFO, stime + " 不符合日志命名格式");
                return null;
            }
        }


        public static string GetStackInfo()
        {
            StackTrace st = new StackTrace();
            // Frame 0 is this method and frame 1 its caller, so frame 2 is the method that called
            // WriteLogEx.
            System.Reflection.MethodBase mb = st.GetFrame(2).GetMethod();
            String methodName = mb.Name;
            String className = mb.ReflectedType.FullName;
            return "[" + className + "][" + methodName + "]:";
        }

        public static string DateTime2String(DateTime time)
        {
            return time.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// Inverse of DateTime2String: parses that exact pattern under en-US and returns null,
        /// without logging, on any failure.
        /// </summary>
        public static DateTime? String2DateTime(string strTime)
        {
            try
            {
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                string dateFormat = "yyyy/MM/dd HH:mm:ss";
                return DateTime.ParseExact(strTime, dateFormat, ci);
            }
            catch
            {
                return null;
            }
        }
    }
}
