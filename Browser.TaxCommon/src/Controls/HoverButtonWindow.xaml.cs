/*
 * Hosts a small floating window made of an icon button and a content panel named grid, which can
 * be shown or hidden. The constructor fills the icon, title and content areas. The Loaded handler
 * hides the panel at startup. The panel then opens and closes by hover or by a short click,
 * depending on ContentShowType. A press on the icon starts a stopwatch that a background loop
 * polls, and a release within 200 ms counts as a click.
 */
using Browser.TaxCommon.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Browser.TaxCommon.Controls
{
    /// <summary>
    /// HoverButtonWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HoverButtonWindow : Window
    {
        public ContentShowType ContentShowType { get; set; }

        /// <summary>
        /// Set as the window's DataContext in the constructor, so XAML bindings read from this
        /// instance.
        /// </summary>
        public HoverButtonViewModel viewModel { get; } = new HoverButtonViewModel();

        /// <summary>
        /// Shared between the UI thread and the background polling loop, and setting it to null
        /// ends that loop.
        /// </summary>
        private Stopwatch _watch;

        public Action ContentShowed;

        public Action HoverButtonClick;

        // content:显示[============================]
        //按钮: [*]
        public HoverButtonWindow(UIElement elementIcon, List<TextBlock> texts = null, ContentShowType showType = ContentShowType.None, UIElement element = null)
        {
            // Passing null for texts or element keeps whatever the XAML already placed in that
            // area.
            InitializeComponent();
            Loaded += HoverButtonWindow_Loaded;
            this.DataContext = viewModel;
            ContentShowType = showType;

            if (elementIcon != null)
            {
                iconContent.Child = elementIcon;
            }

            if (texts != null)
            {
                titleSp.Children.Clear();
                foreach (var item in texts)
                {
                    titleSp.Children.Add(item);
                }
            }

            if (element != null)
            {
                content.Children.Clear();
                content.Children.Add(element);
            }
        }

        private void HoverButtonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The panel starts collapsed, so content appears only after a hover or click.
            grid.Visibility = Visibility.Collapsed;
        }

        private void thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Each drag step moves the window by the thumb's offset.
            this.Left += e.HorizontalChange;
            this.Top += e.VerticalChange;
        }

        private void borderIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Each press starts a fresh stopwatch for the 200 ms click window.
                _watch = new Stopwatch();
                _watch.Start();
                Task.Run(() =>
                {
                    try
                    {
                        // The loop exits once 200 ms pass or once _watch is set to null after a
                        // click.
                        while (_watch != null && _watch.ElapsedMilliseconds <= 200)
                        {
                            // Releasing before 200 ms counts as a click: a release at 150 ms
                            // toggles the panel, while holding for 250 ms lets the loop end with
                            // no click.
                            if (_watch.ElapsedMilliseconds < 200 && e.ButtonState == MouseButtonState.Released)
                            {
                                _watch?.Stop();
                                // The callback and the grid belong to the UI thread, so the work
                                // is marshalled through the Dispatcher at Background priority.
                                this.Dispatcher.Invoke(() =>
                                {
                                    HoverButtonClick?.Invoke();
                                    // Only the click modes toggle the panel, and ContentShowed
                                    // fires only when the panel becomes visible, not when it
                                    // hides.
                                    if (ContentShowType == ContentShowType.Click || ContentShowType == ContentShowType.MouseOverOrClick)
                                    {
                                        if (grid.Visibility != Visibility.Visible)
                                        {
                                            grid.Visibility = Visibility.Visible;
                                            ContentShowed?.Invoke();
                                        }
                                        else
                                        {
                                            grid.Visibility = Visibility.Collapsed;
                                        }
                                    };
                                }, System.Windows.Threading.DispatcherPriority.Background); ;
                                // Clearing the field ensures the stop and null steps after the
                                // loop find nothing to do.
                                _watch = null;
                                break;
                            }
                        }
                        _watch?.Stop();
                        _watch = null;
                    }
                    catch { }
                });
            }
            catch
            { }
        }

        private void Content_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer down, and the catch swallows
                // that.
                this.DragMove();
            }
            catch
            { }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Closing only hides the panel; the window stays open.
            grid.Visibility = Visibility.Collapsed;
        }

        private void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // In the hover modes, entering the thumb shows the panel and raises ContentShowed.
            if (ContentShowType == ContentShowType.MouseOver || ContentShowType == ContentShowType.MouseOverOrClick)
            {
                grid.Visibility = Visibility.Visible;
                ContentShowed?.Invoke();
            }
        }

        private void thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the thumb hides the panel again, but only in the hover modes.
            if (ContentShowType == ContentShowType.MouseOver || ContentShowType == ContentShowType.MouseOverOrClick)
            {
                grid.Visibility = Visibility.Collapsed;
            }
        }
    }
}
