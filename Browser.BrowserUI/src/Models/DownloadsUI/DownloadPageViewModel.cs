using Browser.BrowserCore.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Browser.BrowserUI.Models.DownloadsUI
{
    /// <summary>
    /// View model for the downloads page. Saved downloads are read from the database once, in the
    /// constructor, and exposed grouped by start day, together with the fixed file-type filter
    /// list.
    /// </summary>
    public class DownloadPageViewModel : Browser.CoreModels.BaseViewModel
    {

        #region 属性 . 
        /// <summary>
        /// 占位符UI
        /// </summary>
        private bool _IsShowSearchResultTips { get; set; }
        public bool IsShowSearchResultTips
        {
            get { return _IsShowSearchResultTips; }
            set
            {
                _IsShowSearchResultTips = value;
                OnPropertyChanged("IsShowSearchResultTips");
            }
        }

        private string _SearchResultTips { get; set; }
        public string SearchResultTips
        {
            get { return _SearchResultTips; }
            set
            {
                _SearchResultTips = value;
                OnPropertyChanged("SearchResultTips");
            }
        }

        /// <summary>
        /// 原始数据集合
        /// </summary>
        public List<DownloadModel> OriginalDataList { get; set; }
     
        /// <summary>
        /// 分组数据源 (过滤数据源)
        /// </summary>
        private List<DownloadSectionModel> _DownloadSectionList { get; set; }
        public List<DownloadSectionModel> DownloadSectionList
        {
            get { return _DownloadSectionList; }
            set
            {
                _DownloadSectionList = value;
                // Setting the list also recomputes IsShowPlaceHolder, which is true when there are
                // zero sections. Assigning null would throw here because Count is read.
                IsShowPlaceHolder = _DownloadSectionList.Count <= 0 ? true : false;
                OnPropertyChanged("DownloadSectionList");
            }
        }
        /// <summary>
        /// 占位符UI
        /// </summary>
        private bool _IsShowPlaceHolder { get; set; }
        public bool IsShowPlaceHolder
        {
            get { return _IsShowPlaceHolder; }
            set
            {
                _IsShowPlaceHolder = value;
                OnPropertyChanged("IsShowPlaceHolder");
            }
        }

        /// <summary>
        /// 搜索列表
        /// </summary>
        public List<DownloadResultSearchModel> SearchList { get; set; }
        #endregion


        #region MyRegion
        public DownloadPageViewModel()
        {
            IsShowSearchResultTips = false;
            IsShowPlaceHolder = false;

            #region 构造搜索列表
            SearchList = new List<DownloadResultSearchModel>()
            { 
                new DownloadResultSearchModel()
                {
                    TypeName = "所有文件",
                    Type = DownloadResultSearchType.ALL,
                    IconName = "download_allFile",
                },
                new DownloadResultSearchModel()
                {
                    TypeName = "PDF",
                    Type = DownloadResultSearchType.PDF,
                    IconName = "download_pdf",
                },    new DownloadResultSearchModel()
                {
                    TypeName = "文档",
                    Type = DownloadResultSearchType.Document,
                    IconName = "download_doc",
                },    new DownloadResultSearchModel()
                {
                    TypeName = "图像",
                    Type = DownloadResultSearchType.Image,
                    IconName = "download_image",
                }, 
                 new DownloadResultSearchModel()
                {
                     TypeName = "压缩文件",
                     Type = DownloadResultSearchType.CompressedFiles,
                     IconName = "download_compressedFile",
                 }, 
                 new DownloadResultSearchModel()
                {
                     TypeName = "其他",
                     Type = DownloadResultSearchType.Other,
                     IconName = "download_allFile",
                 }, 
            };
            #endregion 构造搜索列表

            OriginalDataList = new List<DownloadModel>();
            // Assigned through the property so that IsShowPlaceHolder is already true before the
            // query runs. If loading fails, the page still shows the placeholder.
            DownloadSectionList = new List<DownloadSectionModel>();

            try
            {
                var storedDownloads = Helpers.BrowserDbBusiness.BrowserDb.QuerySqlString<DownloadDataBaseModel>($"select * from DownloadDataBaseModels");
                if (storedDownloads != null && storedDownloads.Count > 0)
                {
                    // Rows are read from last to first, so OriginalDataList holds them in the
                    // reverse of the order the query returned them.
                    for (int i = storedDownloads.Count(); i > 0; i--)
                    {
                        // A row that throws, for example when EndTime or StartTime fails
                        // DateTime.Parse, is skipped and the remaining rows still load.
                        try
                        {
                            DownloadDataBaseModel model = storedDownloads[i - 1];
                            OriginalDataList.Add(new DownloadModel()
                            {
                                FullPath = model.FullPath,
                                Url = model.Url,
                                OriginalUrl = model.OriginalUrl,
                                MimeType = model.MimeType,
                                TotalBytes = model.TotalBytes,
                                EndTime = DateTime.Parse(model.EndTime),
                                StartTime = DateTime.Parse(model.StartTime),
                                Status = (DownloadStatus)model.Status
                            }); ;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Only reached when at least one row came back. Otherwise the empty list
                    // assigned above stays in place.
                    DownloadSectionList = OriginalDataListToDataList(OriginalDataList);
                }
            }
            catch (Exception ex)
            {
                // The error is recognised by its message text. Only this error deletes the
                // database file; any other failure leaves the lists empty.
                if (ex.Message.Contains("file is encrypted or is not a database"))
                {
                    //删除数据库 , 因为数据库异常 , 直接重建 .
                    Helpers.BrowserDbBusiness.BrowserDb.DeleteDB("browserDB.db");
                }

            }

        }
        #endregion

        /// <summary>
        /// 原始数据集合 变成 分组数据集合 . 从数据库中取得的原始数据 , 转换成分组数据源 . 
        /// </summary>
        public List<DownloadSectionModel> OriginalDataListToDataList() {

            return OriginalDataListToDataList(OriginalDataList);
        }
        /// <summary>
        /// Groups downloads by start day. Groups keep the order in which their first item appears
        /// in the input. Empty input returns an empty list, and a null list throws.
        /// </summary>
        public List<DownloadSectionModel> OriginalDataListToDataList(List<DownloadModel> originalDataList)
        {

            List<DownloadSectionModel> DownloadSectionList = new List<DownloadSectionModel>();
            if (originalDataList.Count == 0)
            {
                return DownloadSectionList;
            }
            // The key is StartTime in the current culture's long date format ('D'), so downloads
            // started at 09:00 and 18:00 on the same day share one section. All downloads without
            // a StartTime share the "--" section.
            var GroupList = originalDataList.GroupBy(x => x.StartTime.HasValue ? x.StartTime.Value.GetDateTimeFormats('D')[0].ToString() : "--");
            int index = 0;

            foreach (var groupItem in GroupList)
            {
                DownloadSectionModel downloadSectionModel = (new DownloadSectionModel()
                {
                    Time = groupItem.Key,
                    DownloadList = new List<DownloadModel>(groupItem.ToList()),
                });
                DownloadSectionList.Add(downloadSectionModel);
                index++;
            }

            return DownloadSectionList;
        }
    }

    public class DownloadSectionModel
    {
        /// <summary>
        /// 分组key
        /// </summary>
        public string Time { get; set; }
        /// <summary>
        /// 分组value
        /// </summary>
        public List<DownloadModel> DownloadList { get; set; } = new List<DownloadModel>();
    }



}
