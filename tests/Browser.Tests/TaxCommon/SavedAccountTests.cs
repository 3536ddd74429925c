using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Browser.BrowserCore.AllEventArgs;
using Browser.BrowserUI.Helpers;
using Browser.TaxCommon.Controls.AutoFill;
using Browser.TaxCommon.Models;
using Xunit;
using TaxValueType = Browser.TaxCommon.ValueType;

namespace Browser.Tests.TaxCommon
{
    /// <summary>
    /// Password save and autofill, the part that needs no window: the login box the engine reports,
    /// the save prompt's save or update, and the lookups the tab rules run on AutoAccounts (their
    /// handlers take a TabView, a WPF type, so the same queries run here on the real database).
    /// </summary>
    [Collection("BrowserDb")]
    public class SavedAccountTests
    {
        private static AutoAccountsModel Find(string host, string username)
        {
            // As TabViewCommonEvents.RememberAccount looks the account up.
            return Query("select * from AutoAccounts where Host = @host and Username = @username", new { host, username }).SingleOrDefault();
        }

        private static List<AutoAccountsModel> Query(string sql, object param)
        {
            using (var conn = BrowserDbBusiness.BrowserDb.SQLiteConn())
            {
                return conn.Query<AutoAccountsModel>(sql, param).ToList();
            }
        }

        [Fact]
        public void SavedAccount_IsFoundForItsHost_AndUpdateChangesThePassword()
        {
            var host = "o'hara-" + Guid.NewGuid().ToString("N") + ".example";
            var helper = new AutoFillHelper();
            helper.InitAutoFill(new AutoFillAccount_EventArgs { Host = host, NodeType = "password", FrameName = "", UsernameQuery = "name=\"user\"", PasswordQuery = "type=\"password\"" });
            Assert.Equal(TaxValueType.Password, helper.CurrentValueType);
            // The selectors go into single-quoted JS strings unchanged, so their quotes are escaped.
            Assert.Equal("name=\\\"user\\\"", helper.UsernameQueryJS);
            helper.CacheAccount("张三", "pw-1");

            try
            {
                Assert.Null(Find(helper.Host, helper.Username));
                helper.IsUpdate = false;
                Assert.Equal(1, helper.SaveAccount(new AutoAccountsModel { Host = helper.Host, Username = helper.Username, Password = helper.Password, Title = null, Address = "http://" + host + "/login" }));

                var saved = Find(host, "张三");
                Assert.Equal("pw-1", saved.Password);
                Assert.Equal("", saved.Title);
                // As TabViewCommonEvents.AutoFillAccount lists the accounts of the page's host.
                var listed = Query("select * from AutoAccounts where Host = @host", new { host });
                Assert.Equal("张三", Assert.Single(listed).Username);

                helper.IsUpdate = true;
                Assert.Equal(1, helper.SaveAccount(new AutoAccountsModel { Host = host, Username = "张三", Password = "pw-2" }));
                Assert.Equal("pw-2", Find(host, "张三").Password);
                Assert.Single(Query("select * from AutoAccounts where Host = @host", new { host }));
            }
            finally
            {
                using (var conn = BrowserDbBusiness.BrowserDb.SQLiteConn())
                {
                    conn.Execute("delete from AutoAccounts where Host = @host", new { host });
                }
            }
        }
    }
}
