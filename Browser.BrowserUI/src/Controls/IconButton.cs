using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// 图标按钮：居中图标 image，下衬圆形 Ripple（悬停高亮），左键抬起时触发 Click
    /// </summary>
    public class IconButton : UserControl
    {
        public Shape Ripple { get; private set; }

        public Image image { get; private set; }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(IconButton));

        public event MouseButtonEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public IconButton()
        {
            Ripple = new Ellipse { Opacity = 0, Fill = Brushes.Black, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            image = new Image { Width = 16, Height = 16, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            Grid grid = new Grid { Background = Brushes.Transparent };
            grid.Children.Add(Ripple);
            grid.Children.Add(image);
            Content = grid;
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// 设置波纹（高亮圆）的颜色
        /// </summary>
        public void RippleColor(Color color)
        {
            Ripple.Fill = new SolidColorBrush(color);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsMouseCaptured)
            {
                return;
            }
            ReleaseMouseCapture();
            Point point = e.GetPosition(this);
            if (IsEnabled && point.X >= 0 && point.Y >= 0 && point.X <= ActualWidth && point.Y <= ActualHeight)
            {
                RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton) { RoutedEvent = ClickEvent, Source = this });
            }
        }
    }
}
