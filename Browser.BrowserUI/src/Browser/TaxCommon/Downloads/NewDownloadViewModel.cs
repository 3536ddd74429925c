using Browser.CoreModels;
using System.Collections.ObjectModel;

namespace Browser.TaxCommon.Downloads
{
    /// <summary>
    /// 新建下载任务窗口的视图模型
    /// </summary>
    public class NewDownloadViewModel : BaseViewModel
    {
        public NewDownloadViewModel(string downloadLink, string fileName, string fileSize)
        {
            DownloadLink = downloadLink;
            FileName = fileName;
        }

        /// <summary>
        /// 下载链接
        /// </summary>
        public string DownloadLink { get; private set; }

        private string fileName;
        /// <summary>
        /// 保存的文件名
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; OnPropertyChanged("FileName"); }
        }

        private ObservableCollection<string> downloadPathList;
        /// <summary>
        /// 保存位置的历史记录（最后一项为“清除记录”）
        /// </summary>
        public ObservableCollection<string> DownloadPathList
        {
            get { return downloadPathList; }
            set { downloadPathList = value; OnPropertyChanged("DownloadPathList"); }
        }

        private string diskRemainSize;
        /// <summary>
        /// 所选位置所在磁盘的剩余空间
        /// </summary>
        public string DiskRemainSize
        {
            get { return diskRemainSize; }
            set { diskRemainSize = value; OnPropertyChanged("DiskRemainSize"); }
        }

        private bool isOpenWhenDownloaded;
        /// <summary>
        /// 下载完成后打开
        /// </summary>
        public bool IsOpenWhenDownloaded
        {
            get { return isOpenWhenDownloaded; }
            set { isOpenWhenDownloaded = value; OnPropertyChanged("IsOpenWhenDownloaded"); }
        }
    }
}
