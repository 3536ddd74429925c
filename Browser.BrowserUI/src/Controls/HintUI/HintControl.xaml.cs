/*
 * A WPF hint control whose look comes from a HintViewModel set as its DataContext. The typed
 * constructors build a default view model from the hint type and mask flag. For non-vertical
 * data-loading hints they swap which loading border is shown and restyle the font. A
 * caller-supplied view model's non-null writable values are then copied over those defaults. A
 * button click raises BtnCallBackHandled with true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Browser.BrowserUI.Models;
using Browser.Utils;

namespace Browser.BrowserUI.Controls.HintUI
{
    /// <summary>
    /// HintControl.xaml 的交互逻辑
    /// </summary>
    public partial class HintControl : UserControl
    {
        private HintType _type;

        /// <summary>
        /// Raised only from Button_Click, always with a true payload.
        /// </summary>
        public event EventHandler<ServiceEventArgs<bool>> BtnCallBackHandled;

        public HintControl()
        {
            InitializeComponent();
        }

        public HintViewModel ViewModel { get; set; }

        public HintControl(HintType type, HintViewModel viewModel = null, bool asMask = false, bool verticalOrientation = false) : this()
        {
            _type = type;
            ViewModel = new HintViewModel(type, asMask);
            if (type == HintType.DataLoading && !verticalOrientation)
            {
                // Horizontal data-loading hints hide the tip grid and show DataLoadingBorder. The
                // sized constructor shows DataLoadingBorderCoverChild instead.
                TipGrid.Visibility = Visibility.Collapsed;
                DataLoadingBorderCoverChild.Visibility = Visibility.Collapsed;
                DataLoadingBorder.Visibility = Visibility.Visible;
                MinHeight = 0;
                MinWidth = 0;
                //需求：加载图标大小保持不变，变更加载提示的字体颜色、黑体、字体大小
                ViewModel.FontColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                ViewModel.IsWeightFont = false;
                ViewModel.FSize = 16;
                // The caller's view model gets the same styling. Otherwise SetViewModel would copy
                // its non-null font values over the ones just set.
                if (viewModel != null)
                {
                    viewModel.FontColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                    viewModel.IsWeightFont = false;
                    viewModel.FSize = 16;
                }
            }
            if (viewModel != null)
            {
                SetViewModel(viewModel);
            }
            DataContext = ViewModel;
        }

        /// <summary>
        /// The sized variant fixes Width and Height and defaults asMask to true. It also uses bold
        /// loading text and lets the caller enable or hide the cancel button.
        /// </summary>
        public HintControl(HintType type, double width, double height, HintViewModel viewModel = null, bool asMask = true, bool verticalOrientation = false, bool isCanCancel = true, bool isShowCancel = true) : this()
        {
            Width = width;
            Height = height;
            _type = type;
            ViewModel = new HintViewModel(type, asMask);
            if (type == HintType.DataLoading && !verticalOrientation)
            {
                TipGrid.Visibility = Visibility.Collapsed;
                DataLoadingBorder.Visibility = Visibility.Collapsed;
                DataLoadingBorderCoverChild.Visibility = Visibility.Visible;
                MinHeight = 0;
                MinWidth = 0;
                //需求：加载图标大小保持不变，变更加载提示的字体颜色、黑体、字体大小
                ViewModel.FontColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                ViewModel.IsWeightFont = true;
                ViewModel.FSize = 16;
                if (viewModel != null)
                {
                    viewModel.FontColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(51, 51, 51));
                    viewModel.IsWeightFont = true;
                    viewModel.FSize = 16;
                }
            }
            if (viewModel != null)
            {
                SetViewModel(viewModel);
            }
            // 取消按钮：isCanCancel 决定是否可用，isShowCancel 决定是否显示
            CancelButton.IsEnabled = isCanCancel;
            CancelButton.Visibility = isShowCancel ? Visibility.Visible : Visibility.Collapsed;
            DataContext = ViewModel;
        }

        /// <summary>
        /// Uses the given view model as is, with no copying or restyling. Passing null leaves
        /// DataContext null.
        /// </summary>
        public HintControl(HintViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            DataContext = ViewModel;
        }

        private void SetViewModel(HintViewModel viewModel)
        {
            // Reflects over the default view model's properties. Each writable one takes the
            // source value, or keeps its current value when the source returns null. For example,
            // a null FontColor on the source leaves the default brush in place.
            foreach (var p in ViewModel.GetType().GetProperties())
            {
                if (p.CanWrite)
                {
                    p.SetValue(ViewModel, p.GetValue(viewModel) ?? p.GetValue(ViewModel));
                }
            }
        }

        /// <summary>
        /// Click handler that notifies subscribers. Nothing happens when no handler is attached.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            BtnCallBackHandled?.Invoke(this, new ServiceEventArgs<bool>(true));
        }
    }
}
