using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dapper;
using Browser.BrowserCore.Models;
using Browser.BrowserUI.Controls.SettingsUI.PwdSetting.ViewModel;
using Browser.BrowserUI.Downloads;
using Browser.BrowserUI.Helpers;
using Browser.BrowserUI.Models;
using Browser.BrowserUI.Models.DownloadsUI;
using Browser.BrowserUI.Models.SettingsUI;
using Xunit;
using TimeType = Browser.BrowserUI.Helpers.BrowserDbBusiness.SelectedTimeType;

namespace Browser.Tests.BrowserUI
{
    /// <summary>
    /// The browser's local database (browserDB.db beside the program, encrypted) through
    /// BrowserDbBusiness and the classes that use it. One class, so the tests run one at a time.
    /// </summary>
    [Collection("BrowserDb")]
    public class BrowserDbTests
    {
        private static BrowseHistoryModel History(string title, DateTime time)
        {
            return new BrowseHistoryModel
            {
                title = title,
                address = "http://127.0.0.1/" + Guid.NewGuid().ToString("N"),
                addressHost = "127.0.0.1",
                time = time.ToString("yyyy-MM-dd HH:mm:ss"),
                dateTime = int.Parse(time.ToString("yyyyMMdd")),
                timeStamp = (long)(time - new DateTime(1970, 1, 1)).TotalMilliseconds,
            };
        }

        [Fact]
        public void History_PagesByDayBucket_AndDeletesByRange()
        {
            BrowserDbBusiness.DeletedAllBrowseHistory();
            var now = DateTime.Now.Date.AddHours(12);
            var rows = new List<BrowseHistoryModel>
            {
                History("今日一", now.AddMinutes(-3)),
                History("今日二", now.AddMinutes(-2)),
                History("今日三", now.AddMinutes(-1)),
                History("昨日", now.AddDays(-1)),
                History("上周", now.AddDays(-3)),
                History("更早", now.AddDays(-10)),
            };
            Assert.Equal(6, BrowserDbBusiness.InsertRecordToBrowseHistorys(rows));

            // Newest first, two to a page.
            Assert.Equal(new[] { "今日三", "今日二" }, BrowserDbBusiness.QueryAllBrowseHistoryByPageAndDateTime(1, 2, TimeType.Today).Select(a => a.title));
            Assert.Equal(new[] { "今日一" }, BrowserDbBusiness.QueryAllBrowseHistoryByPageAndDateTime(2, 2, TimeType.Today).Select(a => a.title));
            Assert.Equal("今日三", BrowserDbBusiness.GetBrowseHistoryRecordLately().title);
            Assert.Equal(new[] { "昨日" }, BrowserDbBusiness.QueryAllBrowseHistoryByPageAndDateTime(1, 10, TimeType.Yesterday).Select(a => a.title));
            Assert.Equal(new[] { "上周" }, BrowserDbBusiness.QueryAllBrowseHistoryByTitleAndDateTime(1, 10, TimeType.LastWeek, "").Select(a => a.title));
            Assert.Equal(new[] { "更早" }, BrowserDbBusiness.QueryAllBrowseHistoryByTitleAndDateTime(1, 10, TimeType.Earlier, "").Select(a => a.title));

            // Title search with its count.
            Assert.Equal(3, BrowserDbBusiness.GetAllQueryCountByTitleAndDateTime(TimeType.AllTime, "今日"));
            Assert.Equal(new[] { "今日一" }, BrowserDbBusiness.QueryAllBrowseHistoryByTitleAndDateTime(2, 2, TimeType.AllTime, "今日").Select(a => a.title));

            // A range delete removes that bucket only; chosen ids are deleted only inside the bucket.
            Assert.Equal(1, BrowserDbBusiness.DeletedRecord(TimeType.Earlier, null, true));
            var yesterdayId = BrowserDbBusiness.QueryAllBrowseHistoryByPageAndDateTime(1, 10, TimeType.Yesterday).Single().id;
            Assert.Equal(0, BrowserDbBusiness.DeletedRecord(TimeType.Today, new List<int> { yesterdayId }));
            var todayIds = BrowserDbBusiness.QueryAllBrowseHistoryByPageAndDateTime(1, 10, TimeType.Today).Select(a => a.id).Take(2).ToList();
            Assert.Equal(2, BrowserDbBusiness.DeletedRecord(TimeType.Today, todayIds));
            Assert.Equal(3, BrowserDbBusiness.GetAllQueryCountByTitleAndDateTime(TimeType.AllTime, ""));
            Assert.Equal(3, BrowserDbBusiness.DeletedAllBrowseHistory());
        }

        [Fact]
        public void Favorites_AddRenameDelete_AndTheSettingsList()
        {
            var address = "http://127.0.0.1/fav/" + Guid.NewGuid().ToString("N");
            var model = new FavoritesModel { title = "收藏", address = address, parentId = 0, level = 2, time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), imageUrl = "/no/such/icon.ico" };

            int id = BrowserDbBusiness.InsertRecordToFavoritesTable(model);
            Assert.True(id > 0);
            Assert.Equal(id, BrowserDbBusiness.QueryFavoritesByAddress(address).id);
            // Adding the same address again through the "if missing" insert does nothing.
            Assert.Equal(0, BrowserDbBusiness.UpdateOrInsertRecordToFavoritesTable(model));

            model.id = id;
            model.title = "改名";
            Assert.Equal(1, BrowserDbBusiness.UpdateRecordToFavoritesTable(model));
            Assert.Equal("改名", BrowserDbBusiness.QueryFavoritesByAddress(address).title);

            // The settings list shows top-level favourites, with the default icon for a missing file.
            CollectedListSettingViewModel.Instance.LoadList();
            var listed = CollectedListSettingViewModel.Instance.CollectedList.Single(a => a.address == address);
            Assert.Equal("改名", listed.title);
            Assert.Equal("pack://application:,,,/Browser.TaxBrowser;component/Resources/browser-o.png", listed.imageUrl);
            Assert.Equal(CollectedListSettingViewModel.Instance.CollectedList.Count, CollectedListSettingViewModel.Instance.CollectedListCount);

            Assert.Equal(1, BrowserDbBusiness.DeletedRecordToFavoritesTable(model));
            Assert.Null(BrowserDbBusiness.QueryFavoritesByAddress(address).address);
        }

        [Fact]
        public void Downloads_CompletedDownloadIsRecorded_ListedByDay_AndDeleted()
        {
            var path = Path.Combine(Path.GetTempPath(), "dl_" + Guid.NewGuid().ToString("N") + ".pdf");
            var started = DateTime.Now.AddMinutes(-1);
            var download = new DownloadModel { Id = Guid.NewGuid().ToString("N"), FullPath = path, Url = "http://127.0.0.1/a.pdf", OriginalUrl = "http://127.0.0.1/a.pdf", TotalBytes = 10, StartTime = started, EndTime = DateTime.Now };
            var began = new List<DownloadModel>();
            var tool = DownloadTool.GetInstance();
            Action<DownloadModel> onBegan = m => began.Add(m);
            tool.DownloadBeganHandler += onBegan;
            try
            {
                tool.BeginDownloadFile(download);
                Assert.Same(download, began.Single());
                Assert.Equal(DownloadStatus.下载中, download.Status);

                Assert.True(tool.DownloadFile(new DownloadModel { Id = download.Id, IsInProgress = true, PercentComplete = 50, ReceivedBytes = 5 }));
                Assert.Equal(50, download.PercentComplete);
                Assert.True(tool.DownloadFile(new DownloadModel { Id = download.Id, IsComplete = true, PercentComplete = 100, ReceivedBytes = 10, MimeType = "application/pdf" }));
                Assert.Equal(DownloadStatus.下载完成, download.Status);
                // Finished downloads leave the registry.
                Assert.False(tool.DownloadFile(new DownloadModel { Id = download.Id, IsInProgress = true }));

                // The downloads page reads the record back, grouped by the day it started.
                var page = new DownloadPageViewModel();
                var record = page.OriginalDataList.Single(a => a.FullPath == path);
                Assert.Equal(DownloadStatus.Completed, record.Status);
                Assert.Equal("pdf", record.Suffix);
                Assert.Contains(page.DownloadSectionList, s => s.Time == started.GetDateTimeFormats('D')[0] && s.DownloadList.Any(a => a.FullPath == path));
                Assert.False(page.IsShowPlaceHolder);

                // The file is gone, so the record is marked missing.
                tool.CheckIsDeleted(new List<DownloadModel> { record });
                Assert.Equal(DownloadStatus.文件不存在, record.Status);
                Assert.Equal((int)DownloadStatus.文件不存在, BrowserDbBusiness.BrowserDb.QuerySqlString<DownloadDataBaseModel>("select * from DownloadDataBaseModels").Single(a => a.FullPath == path).Status);
            }
            finally
            {
                tool.DownloadBeganHandler -= onBegan;
                Assert.Equal(1, BrowserDbBusiness.DeleteDownloadCompleteModelsTable(path));
            }
            Assert.DoesNotContain(new DownloadPageViewModel().OriginalDataList, a => a.FullPath == path);
        }

        [Fact]
        public void Downloads_FailedDownloadIsRecordedAsFailed()
        {
            var path = Path.Combine(Path.GetTempPath(), "dl_" + Guid.NewGuid().ToString("N") + ".pdf");
            var download = new DownloadModel { Id = Guid.NewGuid().ToString("N"), FullPath = path, Url = "http://127.0.0.1/b.pdf", OriginalUrl = "http://127.0.0.1/b.pdf", StartTime = DateTime.Now, EndTime = DateTime.Now };
            var tool = DownloadTool.GetInstance();
            try
            {
                tool.BeginDownloadFile(download);
                // Neither in progress, cancelled nor complete, and no speed: the download failed.
                Assert.True(tool.DownloadFile(new DownloadModel { Id = download.Id }));

                Assert.Equal(DownloadStatus.下载失败, download.Status);
                Assert.Equal((int)DownloadStatus.下载失败, BrowserDbBusiness.BrowserDb.QuerySqlString<DownloadDataBaseModel>("select * from DownloadDataBaseModels").Single(a => a.FullPath == path).Status);
            }
            finally
            {
                Assert.Equal(1, BrowserDbBusiness.DeleteDownloadCompleteModelsTable(path));
            }
        }

        [Fact]
        public void SavedPasswords_EditAndDelete()
        {
            var host = Guid.NewGuid().ToString("N") + ".example";
            using (var conn = BrowserDbBusiness.BrowserDb.SQLiteConn())
            {
                conn.Execute("insert into AutoAccounts (Host, Username, Password) values (@host, @Username, @Password)",
                    new[] { new { host, Username = "user1", Password = "pw1" }, new { host, Username = "user2", Password = "pw2" } });
            }
            Func<List<PasswordNode>> list = () =>
            {
                using (var conn = BrowserDbBusiness.BrowserDb.SQLiteConn())
                {
                    return conn.Query<PasswordNode>("select rowid as RowId, Host, Username, Password, Bz from AutoAccounts where Host = @host order by rowid", new { host }).ToList();
                }
            };
            var nodes = list();
            Assert.Equal(2, nodes.Count);

            // The edit dialog works on a copy; saving writes the copy's values (quotes included)
            // and keeps the remark.
            var copy = nodes[0].Clone(new PasswordNode());
            copy.Username = "user'1";
            copy.Password = "new'pw";
            Assert.Equal(1, PasswordHelper.Unpdate(copy));
            var saved = list()[0];
            Assert.Equal("user'1", saved.Username);
            Assert.Equal("new'pw", saved.Password);
            Assert.Equal(nodes[0].Bz, saved.Bz);

            Assert.Equal(2, PasswordHelper.Delete(nodes.Select(a => a.RowId).ToList()));
            Assert.Empty(list());
        }

        [Fact]
        public void CrashLog_CountsEachCrash_AndKeepsTheLastException()
        {
            string before = "";
            BrowserDbBusiness.BrowserKeyValuesHandler("TodayCrashTimes", ref before);
            int count;
            int.TryParse(before, out count);

            BrowserDbBusiness.WriteAppCrashLog(new InvalidOperationException("第一次"));
            BrowserDbBusiness.WriteAppCrashLog(new InvalidOperationException("第二次"), "附加");

            string after = "";
            BrowserDbBusiness.BrowserKeyValuesHandler("TodayCrashTimes", ref after);
            Assert.Equal((count + 2).ToString(), after);
            string last = "";
            BrowserDbBusiness.BrowserKeyValuesHandler("LastException", ref last);
            Assert.StartsWith("第二次附加", last);
        }
    }
}
