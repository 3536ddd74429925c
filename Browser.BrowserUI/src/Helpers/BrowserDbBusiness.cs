/*
 * Keeps one password-protected SQLite file behind a lazily built static Sqlite3 instance and
 * offers static helpers for several tables: program key-values, finished downloads, crash
 * counters, a favorites tree and browse history. Every method reaches the database through
 * BrowserDb, either its connection factory, its query helper or its connection string. The first
 * read of BrowserDb therefore creates the schema and adds any missing columns before any query
 * runs. Browse-history methods share one scheme: day buckets filter on a yyyyMMdd integer in
 * dateTime, and pages are cut by timeStamp. Most methods catch every exception and return -1, 0,
 * null or an empty result instead of throwing.
 */
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Models;
using Browser.CoreModels.Models;
using Browser.Utils.DB;
using Browser.Utils.SysCommon;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Browser.BrowserUI.Helpers
{
    /// <summary>
    /// 浏览器数据库业务类
    /// </summary>
    public class BrowserDbBusiness
    {
        #region 单例模式操作数据库
        /// <summary>
        /// Stays null until the first read of BrowserDb. After that, every read of the property
        /// returns this same instance.
        /// </summary>
        private static Sqlite3 browserDb = null;
        /// <summary>
        /// The name passed to CreateDB. The path that CreateDB returns, not this bare name, goes
        /// into the connection string.
        /// </summary>
        public const string DbName = "browserDB.db";
        /// <summary>
        /// The first read creates the instance, sets its connection string, runs the CREATE TABLE
        /// IF NOT EXISTS batch and then the column check. Later reads return the stored instance
        /// untouched. Because browserDb is assigned before CheckAndAddColumn runs, the nested reads
        /// of BrowserDb inside that check return this half-built instance instead of recursing.
        /// </summary>
        public static Sqlite3 BrowserDb
        {
            get
            {
                // Only this branch builds the schema, so the setup statements below run once per
                // process.
                if (null == browserDb)
                {
                    browserDb = new Sqlite3();
                    var dbFileFullPath = browserDb.CreateDB(DbName);

                    // The password is a hash of a value from the shared library, encoded as UTF-8.
                    // It must match the password the file was created with, or the existing file
                    // cannot be opened with this connection string.
                    var password = TechnologyLibrary.Encrypt.EncryptUtil.MD5Encrypt16(TechnologyLibrary.GlobalMembers.String4Binary[6], new UTF8Encoding());

                    // This must be set before any Excute call below, and before any other method
                    // builds its own SQLiteConnection from _ConnectString.
                    browserDb._ConnectString = @"data source=" + dbFileFullPath + ";version=3;password=" + password;

                    // 自动登录账号
                    browserDb.Excute(@"CREATE TABLE IF NOT EXISTS AutoAccounts(Host TEXT, Username TEXT, Password TEXT);");
                    // 保存程序键值对
                    browserDb.Excute(@"CREATE TABLE IF NOT EXISTS BrowserKeyValues(KeyName TEXT, KeyVal TEXT, KeyRemark TEXT);");
                    // 下载文件数据库
                    browserDb.Excute(@"CREATE TABLE IF NOT EXISTS 
                            DownloadDataBaseModels(FullPath TEXT, OriginalUrl TEXT, Url TEXT, 
                            EndTime TEXT, StartTime TEXT, TotalBytes BIGINT, MimeType TEXT, Status INT);");
                    // 申报记录
                    browserDb.Excute(@"CREATE TABLE IF NOT EXISTS 
                            DeclarationRecords(Id INTEGER PRIMARY KEY AUTOINCREMENT, QyName TEXT, QyNsrsbh TEXT, RecordTime TEXT, 
                            SbItem TEXT, SbItemCode TEXT, Sbssq TEXT, LoginTime TEXT, Remark TEXT, TimeStamp INTEGER, TimeNum INTEGER,ShortTime TEXT,Action TEXT,CutImg TEXT);
                            CREATE INDEX  IF NOT EXISTS  QyName_index ON DeclarationRecords (QyName);
                            CREATE INDEX  IF NOT EXISTS  TimeNum_index ON DeclarationRecords (TimeNum);
                            CREATE INDEX  IF NOT EXISTS  TimeStamp_index ON DeclarationRecords (TimeStamp);");

                    // 浏览记录
                    browserDb.Excute(@"CREATE TABLE IF NOT EXISTS 
                            BrowseHistory(id INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT, address TEXT, imageUrl TEXT, time TEXT, dateTime INTEGER,shortTime TEXT,timeStamp INTEGER,addressHost TEXT);
                            CREATE INDEX  IF NOT EXISTS  title_index ON BrowseHistory (title);
                            CREATE INDEX  IF NOT EXISTS  dateTime_index ON BrowseHistory (dateTime);
                            CREATE INDEX  IF NOT EXISTS  timeStamp_index ON BrowseHistory (timeStamp);
                    ");
                    // 创建收藏树记录表
                    browserDb.Excute(@"CREATE TABLE IF NOT EXISTS 
                            Favorites(id INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT, address TEXT, imageUrl TEXT, time TEXT,parentId INTEGER, isFolder INTEGER, level INTEGER, isCanEdit INTEGER);
                    ");

                    // 检查表是否有更新字段，有的话添加新字段
                    CheckAndAddColumn();
                }

                // Later callers receive the instance already prepared by the first read.
                return browserDb;
            }
        }
        /// <summary>
        /// 业务对应的表有新增的字段就添加表结构
        /// </summary>
        public static void CheckAndAddColumn()
        {
            // Any exception is swallowed here, so a failed column check leaves the tables as they
            // were and raises no error.
            try
            {
                // Maps each table name to pairs of (column name, column definition including its
                // DEFAULT). The definition text is pasted directly after the column name in ALTER
                // TABLE.
                Dictionary<string, List<Tuple<string, string>>> dict = new Dictionary<string, List<Tuple<string, string>>>();
                // The CREATE statement for DeclarationRecords already includes Action and CutImg.
                // On a new file, both are found and skipped. They are added only to a file whose
                // table lacks them.
                dict.Add("DeclarationRecords", new List<Tuple<string, string>>()
                {
                    new Tuple<string, string>("Action","TEXT DEFAULT '0'"),
                    new Tuple<string, string>("CutImg","TEXT DEFAULT ''")
                });
                // The AutoAccounts CREATE statement has only Host, Username and Password. So on a
                // new file, the first access adds all four of these columns.
                dict.Add("AutoAccounts", new List<Tuple<string, string>>()
                {
                    new Tuple<string, string>("ImgUrl","TEXT DEFAULT ''"),
                     new Tuple<string, string>("Title","TEXT DEFAULT ''"),
                      new Tuple<string, string>("Address","TEXT DEFAULT ''"),
                       new Tuple<string, string>("Bz","TEXT DEFAULT ''")
                });
                // Each table is checked on its own connection. CheckDataTableColumn catches its
                // own failures and returns -1, so a failure on one table does not stop the next
                // one.
                foreach (var item in dict)
                {
                    CheckDataTableColumn(item.Key, item.Value);
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// 检查数据库表的字段，新增加就添加
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="columns">表的列明和类型 </param>
        /// <returns></returns>
        public static int CheckDataTableColumn(string table, List<Tuple<string, string>> columns)
        {
            // Stays -1 when the table reports no columns, when nothing is missing, or when any
            // step fails. Otherwise it holds what ExecuteNonQuery reports for the ALTER batch.
            int excuteCount = -1;
            try
            {
                DataTable dt = new DataTable();
                using (SQLiteConnection conn = BrowserDb.SQLiteConn())
                {
                    string sql = "PRAGMA table_info(" + table + ")";
                    // The column read is wrapped in a transaction. It is committed only after the
                    // reader has been fully loaded into dt.
                    var tsaction = conn.BeginTransaction();
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                        {
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                dt.Load(reader);
                                tsaction.Commit();
                            }
                        }
                    }
                    catch (SQLiteException)
                    {
                        // On a read failure the table is disposed and the transaction rolled back.
                        // The row check below then decides whether anything else happens.
                        dt.Dispose();
                        tsaction.Rollback();
                    }
                }
                // No rows means no known columns, so nothing is added. That is also what happens
                // for a missing table.
                if (dt != null && columns != null && dt.Rows.Count > 0)
                {
                    // Each existing column name is removed from columns. This changes the caller's
                    // list in place.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var delItem = columns.Find((c) =>
                        {
                            // The comparison is exact and case-sensitive. Example: AutoAccounts
                            // with Host, Username, Password and ImgUrl present drops ImgUrl and
                            // leaves Title, Address and Bz to add.
                            return c.Item1 == dt.Rows[i].ItemArray[1].ToString();
                        });
                        // Find returns null when no requested column matches this row, so only
                        // real matches are removed.
                        if (delItem != null)
                        {
                            columns.Remove(delItem);
                        }
                    }
                    //具有更新字段
                    if (columns.Count > 0)
                    {
                        // All missing columns become one semicolon-separated batch, for example
                        // ALTER TABLE AutoAccounts ADD COLUMN 'Title' TEXT DEFAULT ''; repeated
                        // once per column. The 10000 is only the builder's starting capacity.
                        StringBuilder sb = new System.Text.StringBuilder(10000);
                        foreach (var line in columns)
                        {
                            sb.Append($"ALTER TABLE {table} ADD COLUMN '{line.Item1}' {line.Item2};");
                        }
                        // A second connection runs the whole batch in one transaction. On a
                        // SQLiteException, the rollback means none of the columns from this call
                        // are kept.
                        using (SQLiteConnection conn = BrowserDb.SQLiteConn())
                        {
                            var tsaction = conn.BeginTransaction();
                            try
                            {
                                using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), conn))
                                {
                                    excuteCount = command.ExecuteNonQuery();
                                    tsaction.Commit();
                                }
                            }
                            catch (SQLiteException)
                            {
                                tsaction.Rollback();
                                // Reset to -1 so a rolled-back batch reports the same value as the
                                // other failure paths.
                                excuteCount = -1;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            // Exceptions from either connection land in the outer catch and return the current
            // value, which is -1 unless the batch already ran.
            return excuteCount;
        }
        #endregion

        #region BrowserKeyValues操作
        /// <summary>
        /// Reads and writes one program setting by KeyName through the ref parameter. If the key
        /// exists and val is not empty, the stored value is overwritten. If the key exists and val
        /// is empty, val receives the stored value. If the key is missing, a row is inserted with
        /// val and remark. The shared BrowserDb instance is returned in every case, and failures
        /// are only logged.
        /// </summary>
        public static Sqlite3 BrowserKeyValuesHandler(string name, ref string val, string remark = "")
        {
            try
            {
                using (IDbConnection conn = BrowserDb.SQLiteConn())
                {
                    // The as-cast relies on Dapper's buffered result being a List. If the cast
                    // yields null, the key is treated as missing and a new row is inserted.
                    var listReVal = conn.Query<BrowserKeyValues>("select * from BrowserKeyValues where KeyName = @name", new { name }) as List<BrowserKeyValues>;
                    if (listReVal != null && listReVal.Count > 0)
                    {
                        // Passing an empty val turns the call into a read, which is how
                        // WriteAppCrashLog fetches the counter before incrementing it.
                        if (!(val).IsEmpty())
                        {
                            // KeyName is not unique, so this updates every row with that name.
                            conn.Execute("update BrowserKeyValues set KeyVal = @val where KeyName = @name", new { val, name });
                        }
                        else
                        {
                            // With duplicate names, the first row returned supplies the value.
                            val = listReVal.FirstOrDefault().KeyVal;
                        }
                    }
                    else
                    {
                        // A read of a missing key also lands here. It inserts a row holding the
                        // empty val and leaves val unchanged.
                        conn.Execute("insert into BrowserKeyValues (KeyName, KeyVal, KeyRemark) values(@name, @val, @remark)", new { name, val, remark });
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, val keeps whatever it held before the call.
                LogManager.WriteLogEx(LOGLEVEL.Fatal, "BrowserKeyValues表操作异常：" + ex.Message + ex.StackTrace);
            }
            return BrowserDb;
        }
        #endregion

        #region DownloadDataBaseModels下载时完成的记录操作
        /// <summary>
        /// 在下载完成时插入数据库记录
        /// </summary>
        /// <param name="fullPath">保存路径</param>
        /// <param name="url">当前下载地址</param>
        /// <param name="originalUrl">原始下载地址</param>
        /// <param name="MimeType">文件类型</param>
        /// <param name="totalBytes">文件总大小</param>
        /// <param name="endTime">下载完成时间</param>
        /// <param name="startTime">下载开始时间</param>
        /// <param name="status">下载状态</param>
        /// <returns></returns>
        public static int InsertDownloadCompleteModel(string fullPath, string url, string originalUrl, string MimeType,
            Int64 totalBytes, DateTime endTime, DateTime startTime, DownloadStatus status)
        {
            // Declared outside the try so the catch can include the statement text in its log
            // entry.
            var sql = "";
            try
            {
                sql = "insert into DownloadDataBaseModels (FullPath, OriginalUrl, Url, MimeType, TotalBytes, EndTime, StartTime, Status) values(@FullPath, @OriginalUrl, @Url, @MimeType, @TotalBytes, @EndTime, @StartTime, @Status)";

                // Reading BrowserDb here ensures the tables exist before this separate connection
                // runs the insert.
                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    // Both times are stored as text in yyyy-MM-dd HH:mm:ss form, which sorts in
                    // time order as plain strings. The status enum is stored as its int value. The
                    // return is the row count, 1 for a successful insert, or -1 after a logged
                    // failure.
                    return conn.Execute(sql, new
                    {
                        FullPath = fullPath,
                        OriginalUrl = originalUrl,
                        Url = url,
                        MimeType,
                        TotalBytes = totalBytes,
                        EndTime = endTime.ToString("yyyy-MM-dd HH:mm:ss"),
                        StartTime = startTime.ToString("yyyy-MM-dd HH:mm:ss"),
                        Status = (int)status
                    });
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteLogEx(LOGLEVEL.Fatal, "InsertDownloadCompleteModel表操作异常：" + ex.Message + ex.StackTrace + "\r\nsqlite语句：" + sql);
                return -1;
            }
        }
        /// <summary>
        /// 更新下载记录
        /// </summary>
        /// <param name="queryEnity"></param>
        /// <returns></returns>
        public static int UpdateDownloadData(DownloadModel queryEnity)
        {
            try
            {

                // FullPath acts as the key. Every row with that path gets the new values, and the
                // statement's parameters are bound by name from the model's properties.
                string sql = @"update DownloadDataBaseModels set OriginalUrl=@OriginalUrl, Url=@Url, MimeType=@MimeType, TotalBytes=@TotalBytes, EndTime=@EndTime, StartTime=@StartTime, Status=@Status where FullPath=@FullPath;";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    // Returns 0 when no row has that FullPath, and nothing is inserted in that
                    // case.
                    return conn.Execute(sql, queryEnity);
                }
            }
            catch (Exception)
            {
                // Unlike the insert, a failure here is not logged and only shows up as -1.
                return -1;
            }
        }

        /// <summary>
        ///  删除下载记录 
        /// </summary>
        /// <param name="fullPath">删除某条</param>
        /// <returns></returns>
        public static int DeleteDownloadCompleteModelsTable(string fullPath = "")
        {
            var count = 0;
            try
            {
                // A null or empty path clears the whole table. A non-empty path deletes only the
                // rows with exactly that FullPath.
                if (string.IsNullOrEmpty(fullPath))
                {
                    count = BrowserDb.DeleteTableData("DownloadDataBaseModels");
                }
                else
                {
                    using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                    {
                        count = conn.Execute("delete from DownloadDataBaseModels where FullPath = @fullPath", new { fullPath });
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry includes the path so an empty path, which means delete-all, can be
                // told apart from a specific one.
                LogManager.WriteLogEx(LOGLEVEL.Fatal, "DeleteDownloadCompleteModelsTable表操作异常：" + ex.Message + ex.StackTrace + "\r\n参数fullPath：" + fullPath);
                count = -1;
            }

            return count;
        }
        #endregion

        #region 浏览器发生BUG时的记录
        /// <summary>
        /// Makes three BrowserKeyValuesHandler calls in order: read TodayCrashTimes, write it back
        /// increased by one, then store the combined exception text under LastException.
        /// </summary>
        public static void WriteAppCrashLog(System.Exception ex, string exMsg = "")
        {
            var Times = "";
            // Times is empty, so this call reads the stored count. If the key is missing, it also
            // inserts a row with an empty value.
            BrowserKeyValuesHandler("TodayCrashTimes", ref Times);
            int result = 0;
            // An empty or non-numeric stored value counts as 0, so the first crash stores "1". For
            // example, a stored "2" becomes "3".
            int.TryParse(Times, out result);
            Times = (result + 1).ToString();
            // The row now exists and Times is non-empty, so this call takes the update branch.
            BrowserKeyValuesHandler("TodayCrashTimes", ref Times);
            // Message, extra text, source and stack trace are joined with no separator. If the
            // result is empty, the next call reads instead of writing.
            Times = ex.Message + exMsg + ex.Source + ex.StackTrace;
            // The first time this runs, LastException is inserted. Later runs overwrite it.
            BrowserKeyValuesHandler("LastException", ref Times);
        }
        #endregion

        #region  收藏树记录表
        /// <summary>
        /// 查询收藏树记录表
        /// </summary>
        /// <returns>收藏树数据model</returns>
        public static List<FavoritesModel> QueryFavorites()
        {
            // Starts as an empty list, so a failure returns no items rather than null.
            var list = new List<FavoritesModel>();
            try
            {
                string sql = "select * from Favorites";
                // Returns the whole table with no ORDER BY. Building the tree from parentId and
                // level is left to the caller.
                list = BrowserDb.QuerySqlString<FavoritesModel>(sql);
                return list;
            }
            catch (Exception)
            {
                return list;
            }
        }/// <summary>
         /// 根据地址查询收藏数据
         /// </summary>
         /// <param name="address">地址</param>
         /// <returns>查询到的收藏数据，不存在时返回空模型</returns>
        public static FavoritesModel QueryFavoritesByAddress(string address)
        {
            // Holds a single model despite its name. It starts as a blank model so the catch never
            // returns null.
            var list = new FavoritesModel();
            try
            {
                string sql = "select * from Favorites where address = @address";
                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    // A null address is searched as an empty string. FirstOrDefault gives null
                    // when no row matches.
                    list = conn.Query<FavoritesModel>(sql, new { address = address ?? "" }).FirstOrDefault();
                }
                // A missing record comes back as a blank model rather than null, so callers must
                // test its fields to tell found from not found.
                return list ?? new FavoritesModel();
            }
            catch (Exception)
            {
                return list;
            }
        }
        /// <summary>
        /// Returns the largest favorites id, or 0 when it cannot be read.
        /// </summary>
        public static int GetMaxId()
        {
            int max = 0;
            try
            {
                string sql = "select max(id) from Favorites";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    // On an empty table max(id) is NULL. The method then gives 0, either from the
                    // mapped default or from the catch.
                    max = conn.Query<int>(sql).FirstOrDefault();
                }
                return max;
            }
            catch (Exception)
            {
                return max;
            }
        }
        /// <summary>
        /// 插入一条模型数据
        /// </summary>
        /// <param name="queryEnity">模型类</param>
        /// <returns>新增记录的id; -1:新增失败</returns>
        public static int InsertRecordToFavoritesTable(FavoritesModel queryEnity)
        {
            try
            {

                // The id column is left out so AUTOINCREMENT assigns it.
                string sql = "insert into Favorites(title,address,time,parentId,imageUrl,isFolder,level,isCanEdit) values(@title,@address,@time,@parentId,@imageUrl,@isFolder,@level,@isCanEdit);";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    var flag = conn.Execute(sql, queryEnity);
                    // Only a single inserted row counts as success. Any other count returns -1
                    // without reading an id.
                    if (flag == 1)
                    {
                        string sql1 = "select max(id) from Favorites";
                        // The new id is read as max(id) on the same connection. With
                        // AUTOINCREMENT, this is the row just inserted as long as no other insert
                        // happens between the two statements.
                        return conn.Query<int>(sql1).FirstOrDefault();
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        /// <param name="queryEnity">模型类</param>
        /// <returns>大于0:更新条数; -1:更新失败</returns>
        public static int UpdateRecordToFavoritesTable(FavoritesModel queryEnity)
        {
            try
            {

                // Only title, address and imageUrl change. parentId, level, isFolder and isCanEdit
                // keep their stored values, and an unknown id updates 0 rows.
                string sql = "update Favorites set title=@title,address=@address,imageUrl=@imageUrl where id=@id;";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    return conn.Execute(sql, queryEnity);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 地址不存在时插入一条数据
        /// </summary>
        /// <param name="queryEnity">模型类</param>
        /// <returns>插入条数; -1:插入失败</returns>
        public static int UpdateOrInsertRecordToFavoritesTable(FavoritesModel queryEnity)
        {
            try
            {
                // 直接判断address是否存在
                string sql = @"insert into Favorites(title,address,time,parentId,imageUrl,isFolder,level,isCanEdit) select @title,@address,@time,@parentId,@imageUrl,@isFolder,@level,@isCanEdit  where not exists (select * from Favorites where address=@address);";

                // The INSERT ... SELECT ... WHERE NOT EXISTS form produces no row when the address
                // is already stored. So the result is 1 for a new address and 0 for an existing
                // one, and existing rows are never updated.
                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    return conn.Execute(sql, queryEnity);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        /// <param name="queryEnity">模型类</param>
        /// <returns>大于0:删除条数; -1:删除失败</returns>
        public static int DeletedRecordToFavoritesTable(FavoritesModel queryEnity)
        {
            try
            {
                // Matches on address, not id, so every favorite sharing that address is removed.
                string sql = "delete from Favorites where address=@address";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    return conn.Execute(sql, queryEnity);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion
        #region 浏览记录数据表
        /// <summary>
        /// Records handed to the browse-history insert methods during this process. Entries are
        /// added before the database write, so they include records whose write failed. This class
        /// only appends to it and never reads or clears it.
        /// </summary>
        public static List<BrowseHistoryModel> ThisOpenCacheHistory = new List<BrowseHistoryModel>();
        /// <summary>
        /// Day buckets measured back from today: Today is offset 0, Yesterday is 1 day back,
        /// LastWeek is 2 to 7 days back inclusive, and Earlier is 8 or more days back. Together
        /// they cover every date up to today without overlap. AllTime applies no date filter.
        /// </summary>
        public enum SelectedTimeType
        {
            /// <summary>
            /// 所有时间
            /// </summary>
            AllTime = 0,

            /// <summary>
            /// 今天
            /// </summary>
            Today = 1,

            /// <summary>
            /// 昨天
            /// </summary>
            Yesterday = 2,

            /// <summary>
            /// 上周
            /// </summary>
            LastWeek = 3,

            /// <summary>
            /// 更早
            /// </summary>
            Earlier = 4
        }
        /// <summary>
        /// 获取今天最近一次浏览记录
        /// </summary>
        /// <returns>存在就返回一条记录，不存在就返回null</returns>
        public static BrowseHistoryModel GetBrowseHistoryRecordLately()
        {
            // Returns today's history row with the largest timeStamp, or null when today has none
            // or the query fails.
            List<BrowseHistoryModel> selectedDataList = new List<BrowseHistoryModel>();
            DateTime nowDateTime = DateTime.Now;
            int nowDateTimeInt = 0;
            try
            {

                // Today as an eight-digit yyyyMMdd integer, compared with the integer dateTime
                // column.
                nowDateTimeInt = int.Parse(nowDateTime.ToString("yyyyMMdd"));
                // The subquery takes today's largest timeStamp, and the outer query keeps today's
                // rows at or below it, newest first, limited to one. With no rows for today, the
                // subquery is NULL and the comparison matches nothing.
                string sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime ,timeStamp,addressHost from BrowseHistory where timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where dateTime= {0} order by timeStamp desc)g LIMIT 1 Offset 0) and dateTime= {1}  order by timeStamp desc LIMIT 1;", nowDateTimeInt, nowDateTimeInt);

                // The query returns at most one row, so the id ordering does not change which row
                // is chosen.
                selectedDataList = BrowserDb.QuerySqlString<BrowseHistoryModel>(sqlstring).OrderByDescending(a => a.id).ToList();
                if (selectedDataList.Count == 0)
                {
                    return null;
                }

                return selectedDataList.First();
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// 通过分页和时间查询浏览记录
        /// </summary>
        /// <param name="currentPage"> 当前第几页</param>
        /// <param name="pageSize">每页显示记录 条数</param>
        /// <param name="selectedTimeType">时间类型  0==所有时间 1==今天 2==昨天 3==上周 4==更早</param>
        /// <returns>返回浏览记录集合</returns>
        public static List<BrowseHistoryModel> QueryAllBrowseHistoryByPageAndDateTime(int currentPage, int pageSize, SelectedTimeType selectedTimeType)
        {
            // Stays empty on failure, so callers always receive a list.
            List<BrowseHistoryModel> selectedDataList = new List<BrowseHistoryModel>();
            try
            {
                DateTime nowDateTime = DateTime.Now;
                int nowDateTimeInt = 0;

                // currentPage counts from 1. Page 1 gives offset 0.
                int startIndex = (currentPage - 1) * pageSize;// 起始下标 比如查询 2page 3size 说明是查询 除了前面3条记录 后面 3条记录
                string sqlstring = "";
                switch (selectedTimeType)
                {
                    case SelectedTimeType.AllTime:
                        // Paging by position: the subquery skips startIndex rows in
                        // timeStamp-descending order and returns the timeStamp found there. The
                        // outer query then returns up to pageSize rows at or below that stamp.
                        // Example: page 3 with size 10 gives startIndex 20, so the subquery yields
                        // the 21st newest stamp and rows 21 to 30 come back. Past the last row the
                        // subquery is NULL and the page is empty.
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory where timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory order by timeStamp desc)g LIMIT 1 Offset {0}) order by timeStamp desc LIMIT {1};", startIndex, pageSize);

                        break;
                    case SelectedTimeType.Today:
                        nowDateTimeInt = int.Parse(nowDateTime.ToString("yyyyMMdd"));
                        // Same paging, with the date filter repeated inside the subquery so the
                        // offset counts only today's rows.
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime ,timeStamp,addressHost from BrowseHistory where timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where dateTime= {0} order by timeStamp desc)g LIMIT 1 Offset {1}) and dateTime= {2}  order by timeStamp desc LIMIT {3};", nowDateTimeInt, startIndex, nowDateTimeInt, pageSize);

                        break;
                    case SelectedTimeType.Yesterday:
                        nowDateTimeInt = int.Parse(nowDateTime.AddDays(-1).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory where timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where dateTime= {0} order by timeStamp desc)g LIMIT 1 Offset {1}) and dateTime= {2}  order by timeStamp desc LIMIT {3};", nowDateTimeInt, startIndex, nowDateTimeInt, pageSize);

                        break;
                    case SelectedTimeType.LastWeek:
                        // LastWeek spans from 7 days back to 2 days back, both ends inclusive,
                        // which is six calendar days compared as yyyyMMdd integers.
                        var nowDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-2).ToString("yyyyMMdd"));
                        int beforeDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-7).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory where timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where  dateTime<= {0} and  dateTime >= {1} order by timeStamp desc)g LIMIT 1 Offset {2}) and  dateTime<= {3} and  dateTime >= {4} order by timeStamp desc LIMIT {5};", nowDateTimeInt_1, beforeDateTimeInt_1, startIndex, nowDateTimeInt_1, beforeDateTimeInt_1, pageSize);

                        break;
                    case SelectedTimeType.Earlier:
                        // Earlier is every date at least 8 days back. It has no lower bound.
                        int beforeDateTimeInt_2 = int.Parse(nowDateTime.AddDays(-8).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory  where timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where dateTime<= {0} order by timeStamp desc)g LIMIT 1 Offset {1}) and dateTime<= {2} order by timeStamp desc LIMIT {3};", beforeDateTimeInt_2, startIndex, beforeDateTimeInt_2, pageSize);

                        break;
                    // An unknown bucket leaves the SQL empty, and the result is then the empty
                    // list or whatever the helper returns for it.
                    default:
                        break;
                }
                selectedDataList = BrowserDb.QuerySqlString<BrowseHistoryModel>(sqlstring);
                return selectedDataList;
            }
            catch (Exception)
            {
                return selectedDataList;
            }
        }
        #region title
        /// <summary>
        /// 通过分页、时间、标题查询浏览记录
        /// </summary>
        /// <param name="currentPage"> 当前第几页</param>
        /// <param name="pageSize">每页显示记录 条数</param>
        /// <param name="selectedTimeType">时间类型  0==所有时间 1==今天 2==昨天 3==上周 4==更早</param>
        /// <param name="title">查询的标题</param>
        /// <returns>返回浏览记录集合</returns>
        public static List<BrowseHistoryModel> QueryAllBrowseHistoryByTitleAndDateTime(int currentPage, int pageSize, BrowserDbBusiness.SelectedTimeType selectedTimeType, string title)
        {
            List<BrowseHistoryModel> selectedDataList = new List<BrowseHistoryModel>();
            try
            {
                DateTime nowDateTime = DateTime.Now;
                int nowDateTimeInt = 0;
                // 起始下标 比如查询 2page 3size 说明是查询 除了前面3条记录 后面 3条记录
                int startIndex = (currentPage - 1) * pageSize;
                string sqlstring = "";
                switch (selectedTimeType)
                {
                    case BrowserDbBusiness.SelectedTimeType.AllTime:
                        // The title is bound as a Dapper parameter and wrapped in % on both sides,
                        // so it matches anywhere in the stored title. The same filter sits inside
                        // the subquery, so the offset counts only matching rows. An empty or null
                        // title matches every non-null title.
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory where title like '%' || @title || '%' and timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where title like '%' || @title || '%' order by timeStamp desc)g LIMIT 1 Offset {0}) order by timeStamp desc LIMIT {1};", startIndex, pageSize);

                        break;
                    case BrowserDbBusiness.SelectedTimeType.Today:
                        nowDateTimeInt = int.Parse(nowDateTime.ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime ,timeStamp,addressHost from BrowseHistory where title like '%' || @title || '%' and timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where title like '%' || @title || '%' and dateTime= {0} order by timeStamp desc)g LIMIT 1 Offset {1}) and dateTime= {2}  order by timeStamp desc LIMIT {3};", nowDateTimeInt, startIndex, nowDateTimeInt, pageSize);

                        break;
                    case BrowserDbBusiness.SelectedTimeType.Yesterday:
                        nowDateTimeInt = int.Parse(nowDateTime.AddDays(-1).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory where title like '%' || @title || '%' and timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where title like '%' || @title || '%' and dateTime= {0} order by timeStamp desc)g LIMIT 1 Offset {1}) and dateTime= {2}  order by timeStamp desc LIMIT {3};", nowDateTimeInt, startIndex, nowDateTimeInt, pageSize);

                        break;
                    case BrowserDbBusiness.SelectedTimeType.LastWeek:
                        var nowDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-2).ToString("yyyyMMdd"));
                        int beforeDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-7).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory where title like '%' || @title || '%' and timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where title like '%' || @title || '%' and dateTime<= {0} and  dateTime >= {1} order by timeStamp desc)g LIMIT 1 Offset {2}) and  dateTime<= {3} and  dateTime >= {4} order by timeStamp desc LIMIT {5};", nowDateTimeInt_1, beforeDateTimeInt_1, startIndex, nowDateTimeInt_1, beforeDateTimeInt_1, pageSize);

                        break;
                    case BrowserDbBusiness.SelectedTimeType.Earlier:
                        int beforeDateTimeInt_2 = int.Parse(nowDateTime.AddDays(-8).ToString("yyyyMMdd"));
                        // Same bucket as the plain Earlier query, with the title filter added on
                        // both levels.
                        sqlstring = string.Format(@"select id, title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost from BrowseHistory  where timeStamp <= (SELECT g.timeStamp FROM(select timeStamp from BrowseHistory where dateTime<= {0} and title like '%' || @title || '%'  order by timeStamp desc)g LIMIT 1 Offset {1}) and dateTime<= {2} and title like '%' || @title || '%' order by timeStamp desc LIMIT {3};", beforeDateTimeInt_2, startIndex, beforeDateTimeInt_2, pageSize);

                        break;
                    default:
                        break;
                }
                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    // A null title is sent as an empty string, which turns the filter into a match
                    // on any non-null title.
                    selectedDataList = conn.Query<BrowseHistoryModel>(sqlstring, new { title = title ?? "" }).ToList();
                }

                return selectedDataList;
            }
            catch (Exception)
            {
                return selectedDataList;
            }

        }
        /// <summary>
        /// 统计指定时间标题查询条数
        /// </summary>
        /// <param name="selectedTimeType"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static int GetAllQueryCountByTitleAndDateTime(BrowserDbBusiness.SelectedTimeType selectedTimeType, string title)
        {
            // Counts the rows that QueryAllBrowseHistoryByTitleAndDateTime pages through. Each
            // bucket uses the same date and title conditions as that method.
            DateTime nowDateTime = DateTime.Now;
            int nowDateTimeInt = 0;
            string sqlstring = "";
            int count = 0;
            try
            {
                switch (selectedTimeType)
                {
                    case BrowserDbBusiness.SelectedTimeType.AllTime:
                        // AllTime has no date condition, so string.Format is not needed here.
                        sqlstring = @"select count(1) from BrowseHistory where title like '%' || @title || '%';";

                        break;
                    case BrowserDbBusiness.SelectedTimeType.Today:
                        nowDateTimeInt = int.Parse(nowDateTime.ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select count(1)  from BrowseHistory where title like '%' || @title || '%' and dateTime= {0};", nowDateTimeInt);

                        break;
                    case BrowserDbBusiness.SelectedTimeType.Yesterday:
                        nowDateTimeInt = int.Parse(nowDateTime.AddDays(-1).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select  count(1)  from BrowseHistory where title like '%' || @title || '%' and dateTime= {0};", nowDateTimeInt);

                        break;
                    case BrowserDbBusiness.SelectedTimeType.LastWeek:
                        var nowDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-2).ToString("yyyyMMdd"));
                        int beforeDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-7).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select  count(1) from BrowseHistory where title like '%' || @title || '%' and dateTime<= {0} and  dateTime >= {1};", nowDateTimeInt_1, beforeDateTimeInt_1);

                        break;
                    case BrowserDbBusiness.SelectedTimeType.Earlier:
                        int beforeDateTimeInt_2 = int.Parse(nowDateTime.AddDays(-8).ToString("yyyyMMdd"));
                        sqlstring = string.Format(@"select count(1) from BrowseHistory  where title like '%' || @title || '%' and dateTime<= {0};", beforeDateTimeInt_2);

                        break;
                    default:
                        // With no SQL for an unknown bucket, count stays 0, whether the query
                        // returns nothing or throws into the catch.
                        break;
                }
                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    count = conn.Query<int>(sqlstring, new { title = title ?? "" }).FirstOrDefault();
                }
                return count;
            }
            catch (Exception)
            {
                return count;
            }
        }
        #endregion
        /// <summary>
        /// 插入一条数据
        /// </summary>
        /// <param name="queryEnity">模型类</param>
        /// <returns>大于0:插入条数; -1:插入失败</returns>
        public static int InsertRecordToBrowseHistory(BrowseHistoryModel queryEnity)
        {
            try
            {
                // Cached in ThisOpenCacheHistory before the insert, so the cache keeps the record
                // even if the write below fails.
                ThisOpenCacheHistory.Add(queryEnity);
                // id is omitted so the database assigns it.
                string sql = "insert into BrowseHistory(title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost) values(@title, @address, @imageUrl, @time ,@dateTime,@shortTime,@timeStamp,@addressHost);";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    return conn.Execute(sql, queryEnity);

                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="queryEnitys">模型类集合</param>
        /// <returns>大于0:插入条数; -1:插入失败</returns>
        public static int InsertRecordToBrowseHistorys(List<BrowseHistoryModel> queryEnitys)
        {
            try
            {
                // A null list throws here and returns -1 before any database work.
                ThisOpenCacheHistory.AddRange(queryEnitys);
                string sql = "insert into BrowseHistory(title, address, imageUrl, time ,dateTime,shortTime,timeStamp,addressHost) values(@title, @address, @imageUrl, @time ,@dateTime,@shortTime,@timeStamp,@addressHost);";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    // Dapper runs the statement once per list element and returns the total
                    // affected count. For example, three models give 3 when all succeed.
                    return conn.Execute(sql, queryEnitys);

                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 清空整个浏览记录
        /// </summary>
        /// <returns> -1 清除失败</returns>
        public static int DeletedAllBrowseHistory()
        {
            try
            {
                // Deletes every history row. The returned count is the number of rows removed.
                string sql = "delete from BrowseHistory";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    return conn.Execute(sql);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="ids">要删除的id集合</param>
        /// <returns>大于0:删除条数; -1:删除失败</returns>
        public static int DeletedAllBrowseHistoryByIds(List<int> ids)
        {
            // An empty or null id list returns 1 without touching the database, so callers see a
            // positive result.
            if (ids == null || ids.Count == 0)
            {
                return 1;
            }
            try
            {
                // The ids are joined as integers into an IN list. For example, ids 3, 7 and 9 give
                // where id in(3,7,9).
                string sql = @"delete from BrowseHistory where id in(" + string.Join(",", ids) + ")";

                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    return conn.Execute(sql);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 通过时间、id去删除浏览记录
        /// </summary>
        /// <param name="selectedTimeType">时间类型</param>
        /// <param name="ids">指定删除的id集合</param>
        /// <param name="isALL">是否该时间类型所有，true删除该时间段所有记录，false删除页面上单个选中的记录项</param>
        /// <returns>删除成功了几条记录</returns>
        public static int DeletedRecord(BrowserDbBusiness.SelectedTimeType selectedTimeType, List<int> ids, bool isALL = false)
        {
            // Deletes history rows for one day bucket. isALL removes the whole bucket. Otherwise
            // only the given ids that also fall inside the bucket are removed.
            DateTime nowDateTime = DateTime.Now;
            int nowDateTimeInt = 0;
            string sqlstring = "";
            int result = 0;
            try
            {
                switch (selectedTimeType)
                {
                    case BrowserDbBusiness.SelectedTimeType.AllTime:
                        // isALL takes precedence over ids. With isALL false and no ids, the SQL
                        // stays empty.
                        if (isALL)
                        {
                            sqlstring = "delete from BrowseHistory;";
                        }
                        else if (ids != null && ids.Count > 0)
                        {
                            sqlstring = @"delete from BrowseHistory where id in (" + string.Join(",", ids) + @");";
                        }
                        break;
                    case BrowserDbBusiness.SelectedTimeType.Today:
                        nowDateTimeInt = int.Parse(nowDateTime.ToString("yyyyMMdd"));
                        if (isALL)
                        {
                            sqlstring = string.Format(@"delete from BrowseHistory where dateTime= {0};", nowDateTimeInt);
                        }
                        else if (ids != null && ids.Count > 0)
                        {
                            // The date condition is kept alongside the ids, so an id whose row
                            // lies outside today is not deleted.
                            sqlstring = string.Format(@"delete from BrowseHistory where id in ({0}) and dateTime= {1};", string.Join(",", ids), nowDateTimeInt);
                        }
                        break;
                    case BrowserDbBusiness.SelectedTimeType.Yesterday:
                        nowDateTimeInt = int.Parse(nowDateTime.AddDays(-1).ToString("yyyyMMdd"));
                        if (isALL)
                        {
                            sqlstring = string.Format(@"delete from BrowseHistory where dateTime= {0};", nowDateTimeInt);
                        }
                        else if (ids != null && ids.Count > 0)
                        {
                            sqlstring = string.Format(@"delete from BrowseHistory where id in ({0}) and dateTime= {1};", string.Join(",", ids), nowDateTimeInt);
                        }
                        break;
                    case BrowserDbBusiness.SelectedTimeType.LastWeek:
                        var nowDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-2).ToString("yyyyMMdd"));
                        int beforeDateTimeInt_1 = int.Parse(nowDateTime.AddDays(-7).ToString("yyyyMMdd"));
                        if (isALL)
                        {
                            sqlstring = string.Format(@"delete from BrowseHistory where dateTime<= {0} and  dateTime >= {1};", nowDateTimeInt_1, beforeDateTimeInt_1);
                        }
                        else if (ids != null && ids.Count > 0)
                        {
                            // The id list is combined with the six-day LastWeek range, using the
                            // same bounds as the LastWeek query and count.
                            sqlstring = string.Format(@"delete from  BrowseHistory where id in ({0}) and dateTime<= {1} and  dateTime >= {2};", string.Join(",", ids), nowDateTimeInt_1, beforeDateTimeInt_1);
                        }
                        break;
                    case BrowserDbBusiness.SelectedTimeType.Earlier:
                        int beforeDateTimeInt_2 = int.Parse(nowDateTime.AddDays(-8).ToString("yyyyMMdd"));
                        if (isALL)
                        {
                            sqlstring = string.Format(@"delete from BrowseHistory where dateTime<= {0};", beforeDateTimeInt_2);
                        }
                        else if (ids != null && ids.Count > 0)
                        {
                            // Only rows at least 8 days old can match here.
                            sqlstring = string.Format(@"delete from  BrowseHistory where id in ({0}) and dateTime<= {1};", string.Join(",", ids), beforeDateTimeInt_2);
                        }
                        break;
                    default:
                        break;
                }
                // With empty SQL, from an unknown bucket or from no ids and no isALL, result stays
                // 0 whether the command returns 0 or throws.
                using (IDbConnection conn = new SQLiteConnection(BrowserDb._ConnectString))
                {
                    result = conn.Execute(sqlstring);
                }
                return result;
            }
            catch (Exception)
            {
                // A failure returns 0 here rather than -1 as the other delete methods do, because
                // result is only set after Execute succeeds.
                return result;
            }
        }
        #endregion

    }
}
