/*
 * Tracks active downloads by Id and turns progress snapshots into status changes, database records
 * and callbacks. A model must first be registered through BeginDownloadFile before DownloadFile
 * updates reach it. DownloadFile copies each snapshot onto the stored instance, and on
 * cancellation, completion or a stalled stop it removes the entry, recording completion or failure
 * through BrowserDbBusiness. Pause, resume and cancel adjust flags on the model passed in and
 * raise the matching Action fields. OpenFile, ShowInFolder and CheckIsDeleted check the file on
 * disk and mark missing files with 文件不存在.
 */
using Browser.BrowserCore.Models;
using System;
using System.Collections.Generic;

namespace Browser.BrowserUI.Downloads
{
    public class DownloadTool
    {
        /// <summary>
        /// Holds only downloads still being tracked. Entries are removed on cancel, completion or
        /// failure, so a later update for a removed Id makes DownloadFile return false.
        /// </summary>
        private Dictionary<string, DownloadModel> DownloadDict = new Dictionary<string, DownloadModel>();

        /// <summary>
        /// These are plain delegate fields rather than events, so assigning one replaces any
        /// earlier subscriber. Each is null-checked before it is invoked.
        /// </summary>
        public Action<DownloadModel> DownloadBeganHandler;
        public Action<DownloadModel> DownloadingHandler;
        public Action<DownloadModel> DownloadCompletedHandler;
        public Action<DownloadModel> DownloadFailedHandler;
        public Action<DownloadModel> DownloadCancelledHandler;
        public Action<DownloadModel> DownloadPausedHandler;
        public Action<DownloadModel> DownloadResumedHandler;
        public Action WindowActivatedHandler;
        public DownloadTool()
        {
        }
        private static DownloadTool _instance;
        private static readonly object syslock = new object();
        public static DownloadTool GetInstance()
        {
            // The lock makes the null check and the creation atomic, so concurrent first calls
            // share one instance.
            lock (syslock)
            {
                if (_instance == null)
                {
                    _instance = new DownloadTool();

                }
            }
            return _instance;
        }

        public void BeginDownloadFile(DownloadModel downloadModel)
        {
            // A repeated begin for a known Id is ignored, so the first model registered for that
            // Id is the one later updates modify.
            if (DownloadDict.ContainsKey(downloadModel.Id))
            {
                return;
            }
            DownloadDict.Add(downloadModel.Id, downloadModel);
            // A model that is already cancelled is still registered, but it gets no status change
            // and no began callback.
            if (downloadModel.IsCancelled)
            {
                return;
            }
            downloadModel.Status = DownloadStatus.下载中;
            downloadModel.IsCanCancelled = true;
            DownloadBeganHandler?.Invoke(downloadModel);
        }


        /// <summary>
        /// Returns false when the Id is unknown or the snapshot reports cancellation. Otherwise it
        /// returns true, including after completion or failure.
        /// </summary>
        public bool DownloadFile(DownloadModel downloadModel)
        {
            if (!DownloadDict.ContainsKey(downloadModel.Id))
            {
                return false;
            }
            // The snapshot's fields are copied onto the registered instance so that holders of
            // that instance see the progress.
            DownloadModel downloadModel1 = DownloadDict[downloadModel.Id];
            downloadModel1.MimeType = downloadModel.MimeType;
            downloadModel1.PercentComplete = downloadModel.PercentComplete;
            downloadModel1.CurrentSpeed = downloadModel.CurrentSpeed;
            downloadModel1.ReceivedBytes = downloadModel.ReceivedBytes;
            downloadModel1.IsCancelled = downloadModel.IsCancelled;
            downloadModel1.IsComplete = downloadModel.IsComplete;
            downloadModel1.IsPaused = downloadModel.IsPaused;
            downloadModel1.IsInProgress = downloadModel.IsInProgress;
            // The checks run in order: cancelled, in progress, complete, then stalled. A snapshot
            // flagged both in progress and complete is therefore treated as in progress.
            if (downloadModel.IsCancelled)
            {
                downloadModel1.IsCanCancelled = false;
                downloadModel1.Status = DownloadStatus.下载失败;
                DownloadDict.Remove(downloadModel.Id);
               return false;
            }
            if (downloadModel.IsInProgress)
            {
                downloadModel1.IsCanCancelled = true;
                downloadModel1.Status = DownloadStatus.下载中;
                DownloadingHandler?.Invoke(downloadModel1);
                return true;
            }
            if (downloadModel.IsComplete)
            {
                downloadModel1.IsCanCancelled = false;
                downloadModel1.Status = DownloadStatus.下载完成;
                Helpers.BrowserDbBusiness.InsertDownloadCompleteModel(downloadModel1.FullPath, downloadModel1.Url, downloadModel1.OriginalUrl, downloadModel1.MimeType, downloadModel1.TotalBytes, downloadModel1.EndTime.GetValueOrDefault(), downloadModel1.StartTime.GetValueOrDefault(), downloadModel1.Status);
                // The completed and failed handlers receive the incoming snapshot, not the stored
                // model that DownloadingHandler gets.
                DownloadCompletedHandler?.Invoke(downloadModel);
                DownloadDict.Remove(downloadModel.Id);
                if (downloadModel1.IsOpenWhenDownloaded)
                {
                    OpenFile(downloadModel1);
                }
            }
            else if (!downloadModel.IsInProgress && !downloadModel.IsCancelled && !downloadModel.IsComplete && downloadModel.CurrentSpeed == 0)
            {
                downloadModel1.IsCanCancelled = false;
                downloadModel1.Status = DownloadStatus.下载失败;
                Helpers.BrowserDbBusiness.InsertDownloadCompleteModel(downloadModel1.FullPath, downloadModel1.Url, downloadModel1.OriginalUrl, downloadModel1.MimeType, downloadModel1.TotalBytes, downloadModel1.EndTime.GetValueOrDefault(), downloadModel1.StartTime.GetValueOrDefault(), downloadModel1.Status);
                DownloadFailedHandler?.Invoke(downloadModel);
                DownloadDict.Remove(downloadModel.Id);
            }
            return true;
        }


        public void CancelledDownload(DownloadModel model)
        {
            // Completed downloads cannot be cancelled. Otherwise the status becomes 下载失败 and the
            // handler fires even for an unregistered Id, though the flags change only for
            // registered ones.
            if (model.IsComplete)
            {
                return;
            }
            model.Status = DownloadStatus.下载失败;
            if (DownloadDict.ContainsKey(model.Id))
            {
                model.IsCanCancelled = false;
                model.IsCancelled = true;
                DownloadDict.Remove(model.Id);
            }
            DownloadCancelledHandler?.Invoke(model);
        }

        public void PausedDownload(DownloadModel model)
        {
            // Both pause and resume clear IsCanCancelled, and neither touches the dictionary or
            // checks registration.
            model.IsCanCancelled = false;
            model.IsPaused = true;
            DownloadPausedHandler?.Invoke(model);
        }

        public void ResumedDownload(DownloadModel model)
        {
            model.IsCanCancelled = false;
            model.IsPaused = false;
            DownloadResumedHandler?.Invoke(model);
        }

        public void OpenFile(DownloadModel model)
        {
            // Proceeds if either IsComplete is set or the status is 下载完成, so a record with only
            // the status can still be opened.
            if (!model.IsComplete && model.Status != DownloadStatus.下载完成)
            {
                return;
            }
            if (System.IO.File.Exists(model.FullPath))
            {
                System.Diagnostics.Process.Start(model.FullPath);
                return;
            }
            // Unlike ShowInFolder, this missing-file status is not written back to the database.
            model.Status = DownloadStatus.文件不存在;
        }

        //显示在文件夹
        public void ShowInFolder(DownloadModel model)
        {
            if (System.IO.File.Exists(model.FullPath))
            {
                // The directory is quoted so that a path containing spaces reaches explorer.exe as
                // one argument.
                System.Diagnostics.Process.Start("explorer.exe", "\"" + System.IO.Path.GetDirectoryName(model.FullPath) + "\"");
                return;
            }
            model.Status = DownloadStatus.文件不存在;
            Helpers.BrowserDbBusiness.UpdateDownloadData(model);
        }

        public void CheckIsDeleted(IList<DownloadModel> list)
        {
            foreach (var item in list)
            {
                // Only 下载完成 entries are checked, and each missing file is marked and saved
                // individually.
                if (item.Status == DownloadStatus.下载完成 && !System.IO.File.Exists(item.FullPath))
                {
                    item.Status = DownloadStatus.文件不存在;
                    Helpers.BrowserDbBusiness.UpdateDownloadData(item);
                }
            }
        }
    }
}
