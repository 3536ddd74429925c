using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using Browser.Utils.DB;
using Browser.Utils.Log;
using Xunit;

namespace Browser.Tests.BrowserUtils
{
    public class SqliteTests
    {
        private class Row
        {
            public string Name { get; set; }
        }

        [Fact]
        public void Sqlite3_PasswordDatabase_IsEncryptedAndWorks()
        {
            var dir = Path.Combine(Path.GetTempPath(), "sqlite3_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var db = new Sqlite3();
                var file = db.CreateDB(Path.Combine(dir, "test.db"));
                db._ConnectString = "data source=" + file + ";version=3;password=secret";
                db.Excute("CREATE TABLE IF NOT EXISTS T(Name TEXT);");
                db.Excute("insert into T values('a'); insert into T values('b');");

                Assert.Equal(new[] { "a", "b" }, db.QuerySqlString<Row>("select * from T order by Name").Select(x => x.Name));
                Assert.Contains("T", db.GetTables());
                Assert.Equal(2, db.GetCount("T"));
                Assert.Equal(2, db.DeleteTableData("T"));
                Assert.Equal(0, db.GetCount("T"));

                // The file holds no plain SQLite header, and without the password it cannot be read.
                var header = Encoding.ASCII.GetString(File.ReadAllBytes(file).Take(15).ToArray());
                Assert.NotEqual("SQLite format 3", header);
                Assert.ThrowsAny<SQLiteException>(() =>
                {
                    using (var conn = new SQLiteConnection("data source=" + file + ";version=3"))
                    {
                        conn.Open();
                        using (var cmd = new SQLiteCommand("select count(*) from sqlite_master", conn))
                        {
                            cmd.ExecuteScalar();
                        }
                    }
                });
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FailedLogCache_StoresReadsAndMarksResent()
        {
            var record = "log-" + Guid.NewGuid();
            FailedLogCache.SendFailLogsHandler(0, ref record);

            var pending = FailedLogCache.GetUnReSendFailLogs().Single(x => x.LogRecord == record);

            string read = null;
            FailedLogCache.SendFailLogsHandler(pending.Id, ref read);
            Assert.Equal(record, read);

            FailedLogCache.SendFailLogsHandler(pending.Id, ref read, true);
            Assert.DoesNotContain(FailedLogCache.GetUnReSendFailLogs(), x => x.Id == pending.Id);
        }
    }
}
