// A small working replacement for Dragablz.HeaderedItemViewModel: one tab, its header and its content.
using System.ComponentModel;

namespace Dragablz
{
    public class HeaderedItemViewModel : INotifyPropertyChanged
    {
        private object _header;
        private object _content;
        private bool _isSelected;

        public object Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged(nameof(Header)); }
        }

        public object Content
        {
            get { return _content; }
            set { _content = value; OnPropertyChanged(nameof(Content)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
