/*
 * A small popup that shows a message with an icon for its type, makes the innermost main window
 * its owner and closes itself after a delay. On load a System.Timers.Timer starts, and its tick is
 * handed to the UI thread. There a closing storyboard plays and closes the window when it
 * completes. A mouse-up on the border closes it at once, and closing reactivates the main window
 * and then runs CloseAfterAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Timers;
using Browser.Utils.SysCommon;

namespace Browser.BrowserUI.Controls.HintUI
{
    /// <summary>
    /// ResultMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResultMsgWindow : Window
    {
        /// <summary>
        /// Set by ResultMsg.ShowEx and invoked after base.OnClosed.
        /// </summary>
        public Action CloseAfterAction { get; set; }

        /// <summary>
        /// 毫秒
        /// </summary>
        public double Interval { get; private set; }

        /// <summary>
        /// When Interval is still 0, Window_Loaded falls back to the default of 3000 ms, because
        /// System.Timers.Timer rejects an interval of 0.
        /// </summary>
        System.Timers.Timer myTimer = new System.Timers.Timer();

        public ResultMsgWindow()
        {
            InitializeComponent();
            this.Owner = GetOwnedWindow(BrowserData.ActiveMainWindow);
        }

        /// <summary>
        /// Any messageType other than the three handled falls back to the warning icon.
        /// </summary>
        public ResultMsgWindow(string msg, double interval = 3000, MessageType messageType = MessageType.WARNING_MESSAGE)
        {
            InitializeComponent();
            switch (messageType) {
                case MessageType.SUCCESS_MESSAGE:
                    this.iconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Success.png"));
                    break;
                case MessageType.WARNING_MESSAGE:
                    this.iconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Warning.png"));
                    break;
                case MessageType.ERROR_MESSAGE:
                    this.iconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Fail.png"));
                    break;
                default:
                    this.iconImage.Source = new BitmapImage(new Uri("pack://application:,,,/Browser.TaxBrowser;component/Resources/Warning.png"));
                    break;
            }
            myTimer = new System.Timers.Timer();
            Interval = interval;
            txtTip.Text = msg;
            this.Owner = GetOwnedWindow(BrowserData.ActiveMainWindow);
        }

        public ResultMsgWindow(Exception ex)
        {
            InitializeComponent();
            // Only logs the exception's message, stack trace and source; Interval stays 0 in this
            // constructor.
            LogManager.WriteLogEx(LOGLEVEL.ERROR,ex.Message+ex.StackTrace+ex.Source);
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            myTimer.Elapsed += new ElapsedEventHandler(TimerEventProcessor);
            myTimer.Interval = Interval > 0 ? Interval : 3000;
            myTimer.Start();
        }

        void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            // Elapsed is raised on a thread-pool thread, so closing is posted to the window's
            // dispatcher; the timer is stopped after the first tick.
            this.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    TimeToClose();
                }), null);
            myTimer.Stop();
        }

        void TimeToClose()
        {
            // ClosedStoryboard must exist in the window's resources; the window closes only when
            // the storyboard completes.
            Storyboard sb = this.Resources["ClosedStoryboard"] as Storyboard;
            sb.Completed += (s, a) =>
            {
                this.Close();
            };
            sb.Begin();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Activation returns to the main window before CloseAfterAction runs.
            BrowserData.ActiveMainWindow.Activate();
            base.OnClosed(e);
            CloseAfterAction?.Invoke();
        }

        private void Border_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private Window GetOwnedWindow(Window mainwin) {
            Window targetWin = mainwin;
            int i = 0;
            // Walks the owned windows of mainwin. When one is a MainWindow it becomes the target,
            // and the scan goes on through that window's owned windows at the same index. Returns
            // the last MainWindow reached, or mainwin if there is none.
            while (targetWin.OwnedWindows.Count > i) {
                var owned = targetWin.OwnedWindows[i];
                if (owned.GetType().Equals(typeof(MainWindow))) {
                    targetWin = owned;
                }
                else {
                    i++;
                }
            }
            return targetWin;
        }
    }
}
