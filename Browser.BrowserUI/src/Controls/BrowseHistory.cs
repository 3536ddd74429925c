/*
 * Holds one shared layout model for the browse-history view: three margins and five widths that
 * bound UI elements can read. BrowseHistory keeps no instance state of its own. Its static
 * property is created once, when the class is initialized, and callers can replace it. Each setter
 * stores the new value and then passes the property's name as a literal string to the inherited
 * OnPropertyChanged, so renaming a property means changing that string too.
 */
using Browser.CoreModels;

namespace Browser.BrowserUI.Controls
{
    public class BrowseHistory
    {

        public BrowseHistory()
        {
        }

        /// <summary>
        /// Static, so every BrowseHistory instance and every binding to it reads the same model
        /// object until someone assigns a new one.
        /// </summary>
        public static BrowseHistorypPropertyModel browseHistorypPropertyModel { get; set; } = new BrowseHistorypPropertyModel();
    }

    public class BrowseHistorypPropertyModel : BaseViewModel
    {
        /// <summary>
        /// Thickness takes left, top, right, bottom in that order, so this leaves a 12-unit gap
        /// above the search tip and none on the other sides.
        /// </summary>
        private System.Windows.Thickness _searchTipMargin = new System.Windows.Thickness(0, 12, 0, 0);
        public System.Windows.Thickness SearchTipMargin
        {
            get
            {
                return this._searchTipMargin;
            }
            set
            {
                this._searchTipMargin = value;
                this.OnPropertyChanged("SearchTipMargin");
            }
        }

        /// <summary>
        /// Puts 42 units on the left, 14 above and below, and 206 on the right, which reserves a
        /// wide strip on the right side of the title.
        /// </summary>
        private System.Windows.Thickness _titleMargin = new System.Windows.Thickness(42, 14, 206, 14);
        public System.Windows.Thickness TitleMargin
        {
            get
            {
                return this._titleMargin;
            }
            set
            {
                this._titleMargin = value;
                this.OnPropertyChanged("TitleMargin");
            }
        }

        private System.Windows.Thickness _column2Margin = new System.Windows.Thickness(60, 18, 10, 0);
        public System.Windows.Thickness Column2Margin
        {
            get
            {
                return this._column2Margin;
            }
            set
            {
                this._column2Margin = value;
                this.OnPropertyChanged("Column2Margin");
            }
        }

        /// <summary>
        /// Starts at 0 and stays there until a caller sets it; the same holds for the four column
        /// widths below.
        /// </summary>
        private double _width;
        public double Width
        {
            get
            {
                return this._width;
            }
            set
            {
                this._width = value;
                this.OnPropertyChanged("Width");
            }
        }

        private double _column1Width;
        public double Column1Width
        {
            get
            {
                return this._column1Width;
            }
            set
            {
                this._column1Width = value;
                this.OnPropertyChanged("Column1Width");
            }
        }

        private double _column2Width;
        public double Column2Width
        {
            get
            {
                return this._column2Width;
            }
            set
            {
                this._column2Width = value;
                this.OnPropertyChanged("Column2Width");
            }
        }

        private double _column3Width;
        public double Column3Width
        {
            get
            {
                return this._column3Width;
            }
            set
            {
                this._column3Width = value;
                this.OnPropertyChanged("Column3Width");
            }
        }

        private double _column4Width;
        public double Column4Width
        {
            get
            {
                return this._column4Width;
            }
            set
            {
                this._column4Width = value;
                this.OnPropertyChanged("Column4Width");
            }
        }

    }
}
