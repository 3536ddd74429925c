/*
 * Loading window bound to a LoadingWindowViewModel whose first hint comes from a resource. Its two
 * action buttons call public delegates that the caller assigns, doing nothing when unset, and the
 * close button closes the window.
 */
using System.Windows;

namespace Browser.BrowserUI
{
    /// <summary>
    /// LoadingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindowViewModel InitViewModel { get; set; }

        public System.Action BtnClickHandler;
        public System.Action BtnDoClickHandler;

        public LoadingWindow()
        {
            InitializeComponent();

            InitViewModel = new LoadingWindowViewModel();
            // FindResource throws when the key cannot be found in any reachable resource
            // dictionary.
            InitViewModel.InitHintNew = (string)FindResource("BrowserStartLoadingTitle");
            this.DataContext = InitViewModel;
        }

        private void btn_Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            BtnClickHandler?.Invoke();
        }

        private void ButtonDo_Click(object sender, RoutedEventArgs e)
        {
            BtnDoClickHandler?.Invoke();
        }
    }
}
