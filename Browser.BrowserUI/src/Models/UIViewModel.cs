/*
 * Holds the shell's chrome state: visibility of the download, history, favorites, menu, toolbar
 * and status bar parts, plus top margins for the menu bar, toolbar and tab border computed from
 * fixed offsets. A static UIModel instance is shared. The margin getters rebuild their strings on
 * every read from TabsSizeAdjust and the menu and toolbar visibility. Their setters ignore the
 * value and only raise a change notification, which is how TabsSizeAdjust makes bindings read them
 * again.
 */
using Browser.CoreModels;
using System;
using System.Linq;
using System.Windows;

namespace Browser.BrowserUI.Models
{
    public class UIViewModel : BaseViewModel
    {

        public UIViewModel()
        {

        }

        public static UIViewModel UIModel = new UIViewModel();

        private int tabsSizeAdjust = 1;
        /// <summary>
        /// 1，默认值；0向上调整4像素
        /// </summary>
        public int TabsSizeAdjust
        {
            get
            {
                return tabsSizeAdjust;
            }
            set
            {
                // These assignments only trigger the margin notifications, since those setters
                // discard the value; TabBorderShow is not refreshed here.
                tabsSizeAdjust = value;
                TabMenuMargin = "";
                TabToolMargin = "";
                TabBorderMargin = "";
            }
        }
        /// <summary>
        /// Top offsets of 37, 73 and 108 pixels; 73 minus 37 is 36, the same step TabBorderMargin
        /// subtracts for each hidden bar.
        /// </summary>
        private const string TabNavToolTop = "0,37,0,0";
        private const string TabMenuTop = "0,73,0,0";
        private const string TabMenuButton = "0,108,0,0";

        /// <summary>
        /// Unassigned Visibility fields hold the zero value, Visible, so these parts start shown.
        /// </summary>
        private System.Windows.Visibility downloadViewShow;
        private System.Windows.Visibility browseHistoryViewShow;
        private System.Windows.Visibility collectBtnShow;
        private System.Windows.Visibility cBtnShow;
        private System.Windows.Visibility tabMenuShow;
        private System.Windows.Visibility tabNavToolShow;
        private System.Windows.Visibility statusBarShow;

        /// <summary>
        /// Static defaults, both Visible, separate from the instance fields above.
        /// </summary>
        public static System.Windows.Visibility _InitTabMenuShow = System.Windows.Visibility.Visible;
        public static System.Windows.Visibility _InitTabNavToolShow = System.Windows.Visibility.Visible;

        public System.Windows.Visibility DownloadViewShow
        {
            get
            {
                return downloadViewShow;
            }
            set
            {
                downloadViewShow = value;
                OnPropertyChanged("DownloadViewShow");
            }
        }

        public System.Windows.Visibility BrowseHistoryViewShow
        {
            get
            {
                return browseHistoryViewShow;
            }
            set
            {
                browseHistoryViewShow = value;
                OnPropertyChanged("BrowseHistoryViewShow");
            }
        }

        public System.Windows.Visibility CollectBtnShow
        {
            get
            {
                return collectBtnShow;
            }
            set
            {
                collectBtnShow = value;
                OnPropertyChanged("CollectBtnShow");
            }
        }

        public System.Windows.Visibility CBtnShow
        {
            get
            {
                return cBtnShow;
            }
            set
            {
                cBtnShow = value;
                OnPropertyChanged("CBtnShow");
            }
        }

        /// <summary>
        /// Read by TabBorderMargin and TabBorderShow, which this setter does not notify.
        /// </summary>
        public System.Windows.Visibility TabMenuShow
        {
            get
            {
                return tabMenuShow;
            }
            set
            {
                tabMenuShow = value;
                OnPropertyChanged("TabMenuShow");
            }
        }



        private string tabMenuMargin = "0,73,0,0";
        public string TabMenuMargin
        {
            get
            {
                // E.g. toolbar visible at adjust 0 gives 73 plus 4, "0,77,0,0"; toolbar collapsed
                // at adjust 1 gives "0,37,0,0".
                int[] margin = new int[4];
                if (TabNavToolShow == System.Windows.Visibility.Collapsed)//工具条隐藏的时候，菜单条紧贴上条边缘
                {
                    margin = TabNavToolTop.Split(',').Select(x => int.Parse(x)).ToArray();
                }
                else
                {
                    margin = TabMenuTop.Split(',').Select(x => int.Parse(x)).ToArray();
                }
                if (TabsSizeAdjust == 0)
                {
                    margin[1] += 4;
                }
                tabMenuMargin = string.Join(",", margin);
                return tabMenuMargin;
            }
            set
            {
                OnPropertyChanged("TabMenuMargin");
            }
        }

        /// <summary>
        /// Only this property is notified on change; TabMenuMargin, TabBorderMargin and
        /// TabBorderShow read it but refresh only when their own setters run.
        /// </summary>
        public System.Windows.Visibility TabNavToolShow
        {
            get
            {
                return tabNavToolShow;
            }
            set
            {
                tabNavToolShow = value;
                OnPropertyChanged("TabNavToolShow");
            }
        }

        private string tabToolMargin = "0,37,0,0";
        public string TabToolMargin
        {
            get
            {
                // Always starts from the 37-pixel offset, so no visibility affects it; adjust 0
                // gives "0,41,0,0".
                int[] margin = TabNavToolTop.Split(',').Select(x => int.Parse(x)).ToArray();
                if (TabsSizeAdjust == 0)
                {
                    margin[1] += 4;
                }
                tabToolMargin = string.Join(",", margin);
                return tabToolMargin;
            }
            set
            {
                OnPropertyChanged("TabToolMargin");
            }
        }

        public System.Windows.Visibility StatusBarShow
        {
            get
            {
                return statusBarShow;
            }
            set
            {
                statusBarShow = value;
                OnPropertyChanged("StatusBarShow");
            }
        }

        public string TabBorderMargin
        {
            get
            {
                // Adds 4 for adjust 0, then removes 36 per collapsed bar; e.g. both bars collapsed
                // at adjust 1 gives 108 minus 72, "0,36,0,0".
                int[] margin = TabMenuButton.Split(',').Select(x => int.Parse(x)).ToArray();
                if (TabsSizeAdjust == 0)
                {
                    margin[1] += 4;
                }
                if (TabNavToolShow == System.Windows.Visibility.Collapsed)
                    margin[1] -= 36;
                if (TabMenuShow == System.Windows.Visibility.Collapsed)
                    margin[1] -= 36;
                return string.Join(",", margin);
            }
            set
            {
                OnPropertyChanged("TabBorderMargin");
            }
        }

        public System.Windows.Visibility TabBorderShow
        {
            get
            {
                // Collapsed only when both the menu bar and the toolbar are collapsed; one visible
                // bar keeps the border shown.
                if (TabMenuShow == System.Windows.Visibility.Collapsed &&
                    TabNavToolShow == System.Windows.Visibility.Collapsed)
                    return System.Windows.Visibility.Collapsed;
                else
                    return System.Windows.Visibility.Visible;
            }
            set
            {
                OnPropertyChanged("TabBorderShow");
            }
        }


        /// <summary>
        /// Unlike the other visibilities, the customer list starts Collapsed.
        /// </summary>
        private System.Windows.Visibility custListBoxShow = System.Windows.Visibility.Collapsed;
        public System.Windows.Visibility CustListBoxShow
        {
            get
            {
                return custListBoxShow;
            }
            set
            {
                custListBoxShow = value;
                OnPropertyChanged("CustListBoxShow");
            }
        }

        private bool isLoginingEnable = true;
        public bool IsLoginingEnable
        {
            get { return isLoginingEnable; }
            set { isLoginingEnable = value; OnPropertyChanged("IsLoginingEnable"); }
        }

        private string appFlagTip = "";
        public string AppFlagTip
        {
            get { return appFlagTip; }
            set { appFlagTip = value; OnPropertyChanged("AppFlagTip"); }
        }
    }
}
