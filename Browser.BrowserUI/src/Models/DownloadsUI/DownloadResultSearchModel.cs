using System;

namespace Browser.BrowserUI.Models.DownloadsUI
{
    /// <summary>
    /// One entry in the downloads file-type filter. Only IconName raises change notifications;
    /// TypeName and Type do not.
    /// </summary>
    public class DownloadResultSearchModel : Browser.CoreModels.BaseViewModel
    {
        /// <summary>
        /// 类型name
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// icon
        /// </summary>
        public string _IconName { get; set; }
        public string IconName
        {
            get
            {
                return _IconName;
            }
            set
            {
                _IconName = value;
                OnPropertyChanged("IconName");
            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public DownloadResultSearchType Type { get; set; }
    }
}
