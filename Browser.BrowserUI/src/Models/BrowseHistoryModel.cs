/*
 * One browsing-history entry or group header. Entries nest through Childrens and carry a title, an
 * address and its host, an image URL, several time fields and a long timeStamp. Only isSelected
 * and isHasIcon raise change notifications. Every other property is stored silently, so a bound
 * view sees no change to those after binding. isHasIcon starts true.
 */
using System.Collections.ObjectModel;

namespace Browser.BrowserUI.Models
{
    public class BrowseHistoryModel : Browser.CoreModels.BaseViewModel
    {
        private int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _time;
        public string time
        {
            get { return _time; }
            set { _time = value; }
        }

        private int _dateTime;
        public int dateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        private string _shortTime;
        public string shortTime
        {
            get { return _shortTime; }
            set { _shortTime = value; }
        }

        private string _title;
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _address;
        public string address
        {
            get { return _address; }
            set { _address = value; }
        }

        private string _addressHost;
        public string addressHost
        {
            get { return _addressHost; }
            set { _addressHost = value; }
        }

        private string _imageUrl;
        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; }
        }

        private bool _isHeader;
        public bool isHeader
        {
            get { return _isHeader; }
            set { _isHeader = value; }
        }

        private bool _isSelected;
        public bool isSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("isSelected"); }
        }

        private bool _isHasIcon = true;
        public bool isHasIcon
        {
            get { return _isHasIcon; }
            set { _isHasIcon = value; OnPropertyChanged("isHasIcon"); }
        }

        private long _timeStamp;
        public long timeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        /// <summary>
        /// Childrens stays null until a caller assigns it. Nested entries use this same type, so
        /// headers and their entries form a tree.
        /// </summary>
        public ObservableCollection<BrowseHistoryModel> Childrens { get; set; }

        /// <summary>
        /// 一个header接口返回下的所有数据数量
        /// </summary>
        public int allCount { get; set; }
    }
}
