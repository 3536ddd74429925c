/*
 * Bindable state for a tab's controls: header text for switching to the IE engine, and the
 * visibility of that switch and of the add-to-favorites element, each setter raising a change
 * notification.
 */
using Browser.CoreModels;

namespace Browser.BrowserUI.Models
{
    public class TabControlModel : BaseViewModel
    {
        public TabControlModel()
        {

        }
        private string _ChangeIEBrowserHeader;
        public string ChangeIEBrowserHeader
        {
            get
            {
                return _ChangeIEBrowserHeader;
            }
            set
            {
                _ChangeIEBrowserHeader = value;
                OnPropertyChanged("ChangeIEBrowserHeader");
            }
        }

        /// <summary>
        /// An unassigned Visibility field holds the enum's zero value, Visible, so both elements
        /// start shown.
        /// </summary>
        private System.Windows.Visibility _ChangeIEBrowserShow;
        public System.Windows.Visibility ChangeIEBrowserShow

        {
            get
            {
                return _ChangeIEBrowserShow;
            }
            set
            {
                _ChangeIEBrowserShow = value;
                OnPropertyChanged("ChangeIEBrowserShow");
            }
        }



        private System.Windows.Visibility _AddFavoritesShow;

        public System.Windows.Visibility AddFavoritesShow
        {
            get
            {
                return _AddFavoritesShow;
            }
            set
            {
                _AddFavoritesShow = value;
                OnPropertyChanged("AddFavoritesShow");
            }
        }
    }
}
