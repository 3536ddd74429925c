/*
 * Bindable node of the favorites tree. Folders and entries nest through Childrens, and every
 * property except Childrens raises a change notification when set. The title and address setters
 * both rebuild toolTip as the title on one line followed by the address. This keeps the tooltip in
 * step whichever of the two changes last. isCanEdit, isShowExpander and isHasIcon start true;
 * isFolder, isHeader, isSelected and isExpanded start false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Browser.BrowserUI.Models
{
    public class FavoritesModel : Browser.CoreModels.BaseViewModel
    {        
        private int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("id"); }
        }

        private string _title;
        public string title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("title");
                StringBuilder sb = new StringBuilder().AppendLine(value);
                sb.Append(address);
                this.toolTip = sb.ToString();
            }
        }

        private string _toolTip;
        public string toolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; OnPropertyChanged("toolTip"); }
        }

        private string _address;
        public string address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("address");
                // Reads title through its property, so a null title gives a tooltip that starts
                // with a bare line break. The toolTip setter then raises its own notification.
                StringBuilder sb = new StringBuilder().AppendLine(title);
                sb.Append(address);
                this.toolTip = sb.ToString();
            }
        }

        private int _parentId;
        public int parentId
        {
            get { return _parentId; }
            set { _parentId = value; OnPropertyChanged("parentId"); }
        }

        private int _level;
        public int level
        {
            get { return _level; }
            set { _level = value; OnPropertyChanged("level"); }
        }

        private string _imageUrl;
        public string imageUrl
        {
            get { return _imageUrl; }
            set { _imageUrl = value; OnPropertyChanged("imageUrl"); }
        }

        private string _time;
        public string time
        {
            get { return _time; }
            set { _time = value; OnPropertyChanged("time"); }
        }

        /// <summary>
        /// Plain auto-property with no notification. Bound views see changes inside the existing
        /// collection but not a replacement collection.
        /// </summary>
        public ObservableCollection<FavoritesModel> Childrens { get; set; }

        private bool _isFolder;
        public bool isFolder
        {
            get { return _isFolder; }
            set { _isFolder = value; OnPropertyChanged("isFolder"); }
        }

        private bool _isHeader;
        public bool isHeader
        {
            get { return _isHeader; }
            set { _isHeader = value; OnPropertyChanged("isHeader"); }
        }

        private bool _isCanEdit = true;
        public bool isCanEdit
        {
            get { return _isCanEdit; }
            set { _isCanEdit = value; OnPropertyChanged("isCanEdit"); }
        }

        private bool _isShowExpander = true;
        public bool isShowExpander
        {
            get { return _isShowExpander; }
            set { _isShowExpander = value; OnPropertyChanged("isShowExpander"); }
        }

        private bool _isSelected;
        public bool isSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("isSelected"); }
        }

        private bool _isExpanded;
        public bool isExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged("isExpanded"); }
        }

        private double _splitWidth;
        public double splitWidth
        {
            get { return _splitWidth; }
            set { _splitWidth = value; OnPropertyChanged("splitWidth"); }
        }

        private bool _isHasIcon = true;
        public bool isHasIcon
        {
            get { return _isHasIcon; }
            set { _isHasIcon = value; OnPropertyChanged("isHasIcon"); }
        }
    }
}
