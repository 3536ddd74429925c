using System;
using System.Collections.Generic;
using System.ComponentModel;
using Browser.BrowserCore.Chrome;
using Browser.BrowserCore.Models;
using CefSharp;
using Xunit;

namespace Browser.Tests.BrowserCore
{
    /// <summary>
    /// A Chromium download as the engine reports it, turned into the DownloadModel that the
    /// download events carry, and the user's cancel/pause/resume sent back to the engine.
    /// </summary>
    public class ChromeDownloadTests
    {
        private class ItemCallback : IBeforeDownloadCallback, IDownloadItemCallback
        {
            public readonly List<string> Calls = new List<string>();
            public void Continue(string downloadPath, bool showDialog) => Calls.Add("Continue " + downloadPath + " " + showDialog);
            public void Cancel() => Calls.Add("Cancel");
            public void Pause() => Calls.Add("Pause");
            public void Resume() => Calls.Add("Resume");
        }

        [Fact]
        public void Download_BeginProgressAndUserActions_ReachTheEngine()
        {
            var before = new List<DownloadModel>();
            var updates = new List<DownloadModel>();
            DownloadResult answer = new DownloadResult { FullPath = "/tmp/d/报表.PDF" };
            var handler = new ChromeDownloadHandler(m => { before.Add(m); return answer; }, m => { updates.Add(m); return null; });
            var callback = new ItemCallback();
            var item = new DownloadItem { Id = 7, Url = "http://127.0.0.1/f", OriginalUrl = "http://127.0.0.1/o", SuggestedFileName = "报表.PDF", MimeType = "application/pdf", TotalBytes = 100 };

            handler.OnBeforeDownload(null, item, callback);
            Assert.Equal("7", before[0].Id);
            Assert.Equal("报表.PDF", before[0].FileName);
            Assert.Equal("PDF", before[0].Suffix);
            Assert.Equal("Continue /tmp/d/报表.PDF False", callback.Calls[0]);

            item.FullPath = "/tmp/d/报表.PDF";
            item.IsInProgress = true;
            item.ReceivedBytes = 40;
            item.PercentComplete = 40;
            handler.OnDownloadUpdated(null, item, callback);
            Assert.True(updates[0].IsInProgress);
            Assert.Equal(40, updates[0].PercentComplete);

            handler.Pause("7");
            handler.Resume("7");
            handler.Cancel("7");
            handler.Cancel("7");
            Assert.Equal(new[] { "Pause", "Resume", "Cancel" }, callback.Calls.GetRange(1, 3));
            Assert.Equal(4, callback.Calls.Count);
        }

        [Fact]
        public void FinishedDownload_CannotBeCancelled()
        {
            var handler = new ChromeDownloadHandler(m => null, m => null);
            var callback = new ItemCallback();
            var item = new DownloadItem { Id = 3, FullPath = "/tmp/a.zip", IsInProgress = true };
            handler.OnDownloadUpdated(null, item, callback);
            item.IsInProgress = false;
            item.IsComplete = true;
            handler.OnDownloadUpdated(null, item, callback);

            handler.Cancel("3");
            Assert.Empty(callback.Calls);
        }

        [Theory]
        [InlineData(null, false, "Continue  True")]      // nobody answers: the engine asks where to save
        [InlineData("", false, "Continue  True")]
        [InlineData("/tmp/x.doc", true, null)]           // cancelled: the download is not continued
        public void BeforeDownload_Answer_DecidesHowTheDownloadGoesOn(string path, bool cancel, string expected)
        {
            var handler = new ChromeDownloadHandler(m => path == null ? null : new DownloadResult { FullPath = path, IsCancel = cancel }, m => null);
            var callback = new ItemCallback();
            handler.OnBeforeDownload(null, new DownloadItem { Id = 1, SuggestedFileName = "x.doc" }, callback);
            Assert.Equal(expected, callback.Calls.Count == 0 ? null : callback.Calls[0]);
        }

        [Fact]
        public void DownloadModel_TellsTheViewEachChange_AsDownloadToolSetsIt()
        {
            var model = new DownloadModel { Id = "1", FullPath = "/tmp/a.pdf" };
            var changed = new List<string>();
            ((INotifyPropertyChanged)model).PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // DownloadTool: begin, progress, complete; the page reads the record back by number.
            model.Status = DownloadStatus.下载中;
            model.IsCanCancelled = true;
            model.PercentComplete = 50;
            model.Status = DownloadStatus.下载完成;
            model.IsShowDownloadControlPopup = true;
            model.FullPath = "/tmp/b.xls";

            Assert.Equal(new[] { "Status", "IsCanCancelled", "PercentComplete", "Status", "IsShowDownloadControlPopup", "FullPath", "FileName", "Suffix" }, changed);
            Assert.Equal(DownloadStatus.Completed, (DownloadStatus)(int)model.Status);
            Assert.Equal(DownloadStatus.Downloading, DownloadStatus.下载中);
            Assert.Equal(DownloadStatus.Fail, DownloadStatus.下载失败);
            Assert.Equal("xls", model.Suffix);
        }
    }
}
