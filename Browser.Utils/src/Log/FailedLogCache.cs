/*
 * Keeps log records whose upload failed in a local SQLite database so they can be resent later.
 * The FailLogDb property lazily creates the database file, sets a password-bearing connection
 * string and makes sure both tables exist, and every other method opens a fresh connection through
 * it. SendFailLogsHandler and SendOpenFailLogsHandler run the same steps on their own tables. Each
 * looks up a row by id, then marks it resent, reads its record, or inserts the record as a new
 * row. The two GetUnReSend methods list the rows not yet marked.
 */
using Browser.Utils.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

using Dapper;
using TechnologyLibrary;
using TechnologyLibrary.Encrypt;

using System.Linq;
using System.Text;
using Browser.Utils.SysCommon;

namespace Browser.Utils.Log
{
    /// <summary>
    /// 记录Post采集日志失败后缓存信息的数据库
    /// </summary>
    public class FailedLogCache
    {
        private static Sqlite3 failLogDb;
        public const string DbName = "failLogDb.db";
        /// <summary>
        /// Built on first access and reused afterwards; both tables have the same columns, with
        /// BatchReSend 0 for pending rows and 1 for resent ones.
        /// </summary>
        public static Sqlite3 FailLogDb
        {
            get
            {
                if (failLogDb == null)
                {
                    failLogDb = new Sqlite3();
                    var uri = failLogDb.CreateDB(DbName);
                    // The password is computed from an entry of GlobalMembers.String4Binary when
                    // the database object is first built.
                    var pwdHelper = EncryptUtil.MD5Encrypt16(GlobalMembers.String4Binary[6], new UTF8Encoding());
                    failLogDb._ConnectString = $"data source={uri};version=3;password={pwdHelper}";

                    failLogDb.Excute("CREATE TABLE IF NOT EXISTS SendFailLogs(Id INTEGER PRIMARY KEY AUTOINCREMENT, LogRecord TEXT, SendTime TEXT, BatchReSend INTEGER);");

                    failLogDb.Excute("CREATE TABLE IF NOT EXISTS SendOpenFailLogs(Id INTEGER PRIMARY KEY AUTOINCREMENT, LogRecord TEXT, SendTime TEXT, BatchReSend INTEGER);");
                }
                return failLogDb;
            }
        }

        /// <summary>
        /// With an existing id, reSend true sets BatchReSend to 1 and reSend false copies the
        /// stored LogRecord into record. An unknown id, such as 0 because AUTOINCREMENT ids start
        /// at 1, inserts record with the current local time and BatchReSend 0. Errors are logged,
        /// and the shared database object is returned either way.
        /// </summary>
        public static Sqlite3 SendFailLogsHandler(int id, ref string record, bool reSend = false)
        {
            try
            {
                using (IDbConnection conn = FailLogDb.SQLiteConn())
                {
                   
                    var result = conn.Query<SendFailLogs>($"select * from SendFailLogs where Id = {id}") as List<SendFailLogs>;
                    if (result != null && result.Count > 0)
                    {
                        if (reSend)
                        {
                            conn.Execute($"update SendFailLogs set BatchReSend = 1 where Id = {id}");
                        }
                        else
                        {
                            record = result.FirstOrDefault().LogRecord;
                        }
                    }
                    else
                    {
                        // A null Id lets SQLite assign the next autoincrement value, so the id
                        // argument itself is never stored.
                        conn.Execute("insert into SendFailLogs (Id, LogRecord, SendTime, BatchReSend) values(null, @LogRecord, @SendTime, 0)", new { LogRecord = record, SendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                    }
                }
               
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "SendFailLogs表操作异常：" + ex.Message + ex.StackTrace);
            }
            return FailLogDb;
        }

        public static List<SendFailLogs> GetUnReSendFailLogs()
        {
            try
            {
                using (IDbConnection conn = FailLogDb.SQLiteConn())
                {
                    // Returns only rows not yet marked by a reSend call; null on failure, which
                    // callers have to tell apart from an empty list.
                    return conn.Query<SendFailLogs>("select * from SendFailLogs where BatchReSend = 0") as List<SendFailLogs>;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "SendFailLogs表操作异常：" + ex.Message + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Runs the same steps as SendFailLogsHandler on the SendOpenFailLogs table, whose ids are
        /// counted separately.
        /// </summary>
        public static Sqlite3 SendOpenFailLogsHandler(int id, ref string record, bool reSend = false)
        {
            try
            {
                using (IDbConnection conn = FailLogDb.SQLiteConn())
                {
                    var result = conn.Query<SendOpenFailLogs>($"select * from SendOpenFailLogs where Id = {id}") as List<SendOpenFailLogs>;
                    if (result != null && result.Count > 0)
                    {
                        if (reSend)
                        {
                            conn.Execute($"update SendOpenFailLogs set BatchReSend = 1 where Id = {id}");
                        }
                        else
                        {
                            record = result.FirstOrDefault().LogRecord;
                        }
                    }
                    else
                    {
                        conn.Execute("insert into SendOpenFailLogs (Id, LogRecord, SendTime, BatchReSend) values(null, @LogRecord, @SendTime, 0)", new { LogRecord = record, SendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "SendOpenFailLogs表操作异常：" + ex.Message + ex.StackTrace);
            }
            return FailLogDb;
        }

        public static List<SendOpenFailLogs> GetUnReSendOpenFailLogs()
        {
            try
            {
                using (IDbConnection conn = FailLogDb.SQLiteConn())
                {
                    // Returns null on failure, as GetUnReSendFailLogs does.
                    return conn.Query<SendOpenFailLogs>("select * from SendOpenFailLogs where BatchReSend = 0") as List<SendOpenFailLogs>;
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.ERROR, "SendOpenFailLogs表操作异常：" + ex.Message + ex.StackTrace);
                return null;
            }
        }
    }

    /// <summary>
    /// Dapper maps each column onto the property of the same name; SendTime holds the "yyyy-MM-dd
    /// HH:mm:ss" text written at insert.
    /// </summary>
    public class SendFailLogs
    {
        public int Id { get; set; }
        public string LogRecord { get; set; }
        public string SendTime { get; set; }
        public int BatchReSend { get; set; }
    }
    /// <summary>
    /// Adds no members and exists as a separate type for rows of the SendOpenFailLogs table.
    /// </summary>
    public class SendOpenFailLogs : SendFailLogs { }
}
