/*
 * Wraps one SQLite database file. CreateDB and DeleteDB work on a file beside the running
 * executable, found through ProcessUtil.GetCurExePath. The query and execute methods each open a
 * fresh connection from _ConnectString, run one statement through Dapper and dispose the
 * connection. _ConnectString must be set before any of those methods, and CreateDB does not set
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Browser.Utils.SysCommon;
using Dapper;

namespace Browser.Utils.DB
{
    public class Sqlite3
    {
        /// <summary>
        /// Connection string used by every query method; it is read on each call, so changing it
        /// redirects all later calls.
        /// </summary>
        public string _ConnectString { get; set; }

       
        #region CreateDB
        /// <summary>
        /// 创建SQLite数据库
        /// </summary>
        public string CreateDB(string dbName)
        {
            // An existing file is left as it is, so calling this twice is harmless; the full path
            // is returned either way.
            var fileName=System.IO.Path.Combine(ProcessUtil.GetCurExePath(),dbName);

            if (!System.IO.File.Exists(fileName))
            {
                SQLiteConnection.CreateFile(fileName);
            }
  
            return fileName;
            
        }

        /// <summary>
        /// 删除sqlite数据库
        /// </summary>
        /// <param name="dbName"></param>
        public void DeleteDB(string dbName)
        {
            var fileName = System.IO.Path.Combine(ProcessUtil.GetCurExePath(), dbName);

            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }
        }
        #endregion

        #region 获取数据库连接

        /// <summary>
        /// Returns an opened connection that the caller owns and must dispose; unlike the other
        /// methods, nothing here closes it.
        /// </summary>
        public SQLiteConnection SQLiteConn()
        {
            var connstr = _ConnectString;
            SQLiteConnection conn = new SQLiteConnection(connstr);
            conn.Open();
            return conn;
        }


        #endregion

        #region 查询
       
        public List<T> QuerySqlString<T>(string sqlStr)
        {
            // Dapper opens the closed connection itself for the query, and the using block
            // disposes it afterwards.
            using (var con = new SQLiteConnection(_ConnectString))
            {
                var retlist = con.Query<T>(sqlStr);
                return retlist as List<T>;
            }

        }
        #endregion

        #region 执行sql语句
        /// <summary>
        /// Runs the statement on a fresh connection and returns the affected-row count that Dapper
        /// reports.
        /// </summary>
        public int Excute(string sql)
        {

            using (IDbConnection mSqlConnection = new SQLiteConnection(_ConnectString))
            {
                int result = mSqlConnection.Execute(sql);
                return result;
            }

            
        }
        #endregion

        #region 删除所有的数据
        public int DeleteTableData(string tabName)
        {
            // The name is wrapped in single quotes with inner quotes doubled, so a name like a'b
            // becomes 'a''b'; the result is the number of rows deleted.
            string sql = $@"DELETE FROM '{tabName?.Replace("'", "''")}'";


            using (IDbConnection mSqlConnection = new SQLiteConnection(_ConnectString))
            {
                int result = mSqlConnection.Execute(sql);
                return result;
            }
        }
        #endregion


        #region 获取当前db中的所有表
        public List<string> GetTables()
        {
            // Reads names from sqlite_master; views, indexes and triggers have other type values
            // and are left out.
            string sql = "select name from sqlite_master where type = 'table'";

            return QuerySqlString<string>(sql);
      
        }
        #endregion



        /// <summary>
        /// 获取对应表中的数据条数
        /// </summary>
        /// <param name="tabName"></param>
        /// <returns></returns>
        public int GetCount(string tabName) 
        {
            string sql = $"SELECT count(*) FROM '{tabName?.Replace("'", "''")}'";

            using (IDbConnection mSqlConnection = new SQLiteConnection(_ConnectString))
            {
               // FirstOrDefault yields 0 if the query returns no row.
               return mSqlConnection.Query<int>(sql).FirstOrDefault();
            }
        }




    }
}
