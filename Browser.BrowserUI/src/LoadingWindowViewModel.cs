/*
 * Holds the bindable state of a loading window: a hint, a percent, two optional buttons, a close
 * control and the window height, each raising a notification through BaseViewModel. Setting
 * InitPercent rebuilds ProcessValue through CalcProgress. BtnVisibility and CloseShow together
 * decide BtnPanelShow, which in turn sets WindowHeight, so one assignment can raise up to three
 * notifications.
 */
using System;
using Browser.CoreModels;
using System.Windows.Media;
using System.Windows;
namespace Browser.BrowserUI
{
    public class LoadingWindowViewModel : BaseViewModel
    {
        #region Private Field
        private string initHint;
        private int initPercent;
        private string btnContent;
        private string btnDoContent;
        private Visibility percentVisibility;
        private string initHintNew;
        private double windowHeight = 260;
        private Visibility btnPanelShow = System.Windows.Visibility.Collapsed;
        private Visibility btnVisibility = System.Windows.Visibility.Collapsed;
        private Visibility btnDoVisibility = System.Windows.Visibility.Collapsed;
        private Visibility closeShow = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Has the same two-entry shape that CalcProgress returns, with a first entry of 0.
        /// </summary>
        private DoubleCollection processValue = new DoubleCollection() { 0, 1000 };
        #endregion
        #region Public Constructor
        public LoadingWindowViewModel()
        {

        }
        /// <summary>
        /// Writes the fields directly, so no notifications fire and ProcessValue keeps its initial
        /// value until InitPercent is set through its property; when hintNew is true, the same hint
        /// also fills InitHintNew.
        /// </summary>
        public LoadingWindowViewModel(string hint, int pc, bool hintNew = false)
        {
            this.initHint = hint;
            this.initPercent = pc;
            if (hintNew)
            {
                initHintNew = hint;
            }
        }
        public double WindowHeight { get => windowHeight; set { windowHeight = value; OnPropertyChanged("WindowHeight"); } }
        public Visibility BtnPanelShow
        {
            get => btnPanelShow;
            set
            {
                btnPanelShow = value;
                OnPropertyChanged("BtnPanelShow");
                // The panel adds 24 to the window height: 284 when visible, and back to the 260
                // default otherwise.
                if (value == Visibility.Visible)
                {
                    WindowHeight = 284;
                }
                else
                {
                    WindowHeight = 260;
                }
            }
        }
        public string InitHint { get => initHint; set { initHint = value; OnPropertyChanged("InitHint"); } }
        public int InitPercent
        {
            get => initPercent;
            set
            {
                initPercent = value;
                OnPropertyChanged("InitPercent");
                // Every percent change rebuilds the progress value with a fixed radius of 56 and
                // thickness of 3; the int is widened to double.
                ProcessValue = CalcProgress(value, 56, 3);
            }
        }
        public string BtnContent { get => btnContent; set { btnContent = value; OnPropertyChanged("BtnContent"); } }
        public Visibility BtnVisibility
        {
            get => btnVisibility;
            set
            {
                btnVisibility = value;
                OnPropertyChanged("BtnVisibility");
                // The panel stays visible while either this button or the close control is
                // visible, and CloseShow applies the same rule from its side, so the order of the
                // two assignments does not change the result.
                if (value == Visibility.Visible || closeShow == Visibility.Visible)
                {
                    BtnPanelShow = Visibility.Visible;
                }
                else
                {
                    BtnPanelShow = Visibility.Collapsed;
                }
            }
        }
        public string BtnDoContent { get => btnDoContent; set { btnDoContent = value; OnPropertyChanged("BtnDoContent"); } }
        /// <summary>
        /// Unlike BtnVisibility, this setter leaves BtnPanelShow untouched.
        /// </summary>
        public Visibility BtnDoVisibility { get => btnDoVisibility; set { btnDoVisibility = value; OnPropertyChanged("BtnDoVisibility"); } }
        public Visibility CloseShow
        {
            get => closeShow;
            set
            {
                closeShow = value;
                OnPropertyChanged("CloseShow");
                if (value == Visibility.Visible || btnVisibility == Visibility.Visible)
                {
                    BtnPanelShow = Visibility.Visible;
                }
                else
                {
                    BtnPanelShow = Visibility.Collapsed;
                }
            }
        }
        public Visibility PercentVisibility { get => percentVisibility; set { percentVisibility = value; OnPropertyChanged("PercentVisibility"); } }
        public string InitHintNew { get => initHintNew; set { initHintNew = value; OnPropertyChanged("InitHintNew"); } }
        public DoubleCollection ProcessValue { get => processValue; set { processValue = value; OnPropertyChanged("ProcessValue"); } }
        #endregion

        private static DoubleCollection CalcProgress(double progress, double radius, double thickness)
        {
            // Uses the radius at the middle of the stroke, for example 56 - 3/2 = 54.5.
            double pRds = radius - thickness / 2; //path radius
            // The full circumference divided by the thickness, in stroke-thickness units: 2π ×
            // 54.5 / 3 ≈ 114.14.
            double strokelen = Math.PI * 2 * pRds / thickness;
            double pValue = progress / 100 * strokelen;

            // At 50 percent, 57.07 rounds up to 58; the second entry, 1000, exceeds the full
            // length of about 114 at any percent up to 100.
            return new DoubleCollection() { Math.Ceiling(pValue), 1000 };
        }
    }
}
