using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace Browser.PrinterControl.Utils
{
    /// <summary>
    /// 日志工具
    /// </summary>
    public class LogManager
    {
        /// <summary>
        /// 日志路径
        /// </summary>
        public static string LogPath
        {
            // Ensures the folder exists and rolls the file name over to today's date on each read,
            // so a long-running process writes to a new file after midnight. A name ending in
            // ".nlog" is never rolled.
            get
            {
                string parentPath = Path.GetDirectoryName(Path.GetFullPath(logPath));
                if (!Directory.Exists(parentPath))
                {
                    Directory.CreateDirectory(parentPath);
                }
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                if (!logPath.Contains(today) && !logPath.EndsWith(".nlog"))
                {
                    // Keeps everything up to and including the last underscore and replaces the
                    // rest with today's date, e.g. "logs\app_2020-01-01.log" becomes
                    // "logs\app_<today>.log". A name with no underscore becomes just the date.
                    logPath = logPath.Substring(0, logPath.LastIndexOf("_") + 1) + today + ".log";
                }
                if (!File.Exists(logPath))
                {
                    File.Create(logPath).Close();
                }
                return logPath;
            }
            set
            {
                // The value is a prefix, not a full path: "logs\app" is stored as
                // "logs\app_yyyy-MM-dd.log". The getter relies on this underscore to roll the
                // date.
                logPath = value + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                string parentPath = Path.GetDirectoryName(Path.GetFullPath(logPath));
                if (!Directory.Exists(parentPath))
                {
                    Directory.CreateDirectory(parentPath);
                }
                if (!File.Exists(logPath))
                {
                    File.Create(logPath).Close();
                }
            }
        }


        private static object WriterLocker = new object();
        /// <summary>
        /// Default name before the setter is called. It uses "yyyyMMdd" and ".nlog", so the
        /// getter's date roll skips it.
        /// </summary>
        private static string logPath = Directory.GetCurrentDirectory() + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".nlog";

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="logLevel">日志类型</param>
        /// <param name="msg">日志内容</param>
        public static void WriteLogEx(LOGLEVEL logLevel, string msg)
        {
            // OFF suppresses the write entirely.
            if (logLevel == LOGLEVEL.OFF)
            {
                return;
            }
            try
            {
                // Serialises file access across threads, so lines from concurrent callers don't
                // interleave and don't fight over the file handle.
                lock (WriterLocker)
                {
                    // 存储路径
                    string Logpath = LogPath;
                    // 不存在则创建
                    StreamWriter writer;
                    if (File.Exists(Logpath))
                    {
                        writer = File.AppendText(Logpath);
                    }
                    else
                    {
                        writer = File.CreateText(Logpath);
                    }
                    // 获取调用方
                    string info = GetStackInfo();
                    // The caller info already ends with "]:", which closes the third bracket.
                    writer.WriteLine("[" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "]" + "[" + logLevel.ToString() + "]" + "[" + info + msg);
                    writer.Close();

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
        ///  清空多少天前的日志
        /// </summary>
        /// <param name="days"></param>
        public static void ClearLogForDays(int days)
        {
            // Negative values are treated as 1. Zero is kept, and with zero every dated file,
            // including today's, is deleted.
            days = days < 0 ? 1 : days;
            string parentPath = Path.GetDirectoryName(logPath);

            WriteLogEx(LOGLEVEL.INFO, "开始清除" + days + "天前的日志");
            try
            {
                if (!Directory.Exists(parentPath))
                {
                    WriteLogEx(LOGLEVEL.ERROR, "目录" + parentPath + "不存在");
                    return;
                }
                string[] files = Directory.GetFiles(parentPath);
                for (int i = 0; i < files.Length; i++)
                {
                    var name = Path.GetFileNameWithoutExtension(files[i]);
                    // Only files whose name ends in "_yyyy-MM-dd" parse. Any other file in the
                    // folder yields null and is kept, and the parse logs a line about it.
                    DateTime? fTime = DateTimeParseExact(name.Substring(name.LastIndexOf("_") + 1));
                    if (fTime != null)
                    {
                        // The age is counted in whole calendar days. A file dated yesterday has an
                        // age of 1 no matter the hour.
                        if (LogManager.DateDiff(fTime.Value, DateTime.Now) >= days)
                        {
                            File.Delete(files[i]);
                            WriteLogEx(LOGLEVEL.INFO, "已删除：" + files[i]);
                        }
                    }
                }
                WriteLogEx(LOGLEVEL.INFO, "结束清除日志");
            }
            catch (Exception ex)
            {
                WriteLogEx(LOGLEVEL.INFO, "清除日志异常" + ex.Message);
            }
        }
        /// <summary>
        /// 时间相距多少天
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <returns></returns>
        public static int DateDiff(DateTime StartTime, DateTime EndTime)
        {
            // Time of day is dropped by round-tripping through the short date string, so only
            // calendar days are compared. This depends on the current culture being able to parse
            // its own short date format.
            DateTime start = Convert.ToDateTime(StartTime.ToShortDateString());
            DateTime end = Convert.ToDateTime(EndTime.ToShortDateString());
            return end.Subtract(start).Days;
        }

        public static DateTime? DateTimeParseExact(string stime, string format = "yyyy-MM-dd")
        {
            try
            {
                // Parses with a fixed culture, so the result does not depend on the machine's
                // regional settings.
                System.Globalization.CultureInfo cultures = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                DateTime dt = DateTime.ParseExact(stime, format, cultures);
                return dt;
            }
            catch
            {
                WriteLogEx(LOGLEVEL.INFO, stime + " 不符合日志命名格式");
                return null;
            }
        }

        /// <summary>
        /// 获取方法栈信息
        /// </summary>
        /// <returns></returns>
        public static string GetStackInfo()
        {
            string res = string.Empty;
            System.Diagnostics.StackTrace ss = new System.Diagnostics.StackTrace();
            // Frame 0 is this method and frame 1 is WriteLogEx, so frame 2 is the code that asked
            // to log. Calling this from anywhere else reports the wrong method.
            MethodBase mb = ss.GetFrame(2).GetMethod();
            // 获取方法名
            string name = mb.Name;
            // 获取所在类的全名（包括命名空间）
            string FullName = mb.ReflectedType.FullName;
            return "[" + FullName + "][" + name + "]:";
        }


        public static string DateTime2String(DateTime time)
        {
            return time.ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        /// The inverse of DateTime2String. It returns null when the text does not match "yyyy/MM/dd
        /// HH:mm:ss" exactly.
        /// </summary>
        public static DateTime? String2DateTime(string strTime)
        {
            try
            {
                System.Globalization.CultureInfo cultures = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                string format = "yyyy/MM/dd HH:mm:ss";
                DateTime dt = DateTime.ParseExact(strTime, format, cultures);
                return dt;
            }
            catch
            {
                return null;
            }
        }

    }
}
