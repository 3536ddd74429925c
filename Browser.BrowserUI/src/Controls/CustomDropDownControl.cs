using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Browser.BrowserUI.Controls
{
    /// <summary>
    /// 下拉控件：点击内容（如收藏星星按钮）打开/关闭下方的弹出层，弹出层内容为 Child
    /// </summary>
    public class CustomDropDownControl : ContentControl
    {
        private readonly Popup popup;
        private bool skipNextClick;

        public static readonly RoutedEvent OpenedEvent = EventManager.RegisterRoutedEvent(
            "Opened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomDropDownControl));

        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent(
            "Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomDropDownControl));

        public event RoutedEventHandler Opened
        {
            add { AddHandler(OpenedEvent, value); }
            remove { RemoveHandler(OpenedEvent, value); }
        }

        public event RoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(CustomDropDownControl), new PropertyMetadata(false, OnIsDropDownOpenChanged));

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public UIElement Child
        {
            get { return popup.Child; }
            set { popup.Child = value; }
        }

        public CustomDropDownControl()
        {
            popup = new Popup
            {
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                AllowsTransparency = true,
                StaysOpen = false
            };
            AddLogicalChild(popup);
            popup.Closed += Popup_Closed;
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Content_Click));
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomDropDownControl control = (CustomDropDownControl)d;
            if ((bool)e.NewValue)
            {
                control.popup.IsOpen = true;
                control.RaiseEvent(new RoutedEventArgs(OpenedEvent, control));
            }
            else if (control.popup.IsOpen)
            {
                control.popup.IsOpen = false;
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            if (IsDropDownOpen)
            {
                // 点击外部自动关闭；若点在本控件上，随后的 Click 不再把它打开
                skipNextClick = IsMouseOver;
                IsDropDownOpen = false;
            }
            RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
        }

        private void Content_Click(object sender, RoutedEventArgs e)
        {
            if (skipNextClick)
            {
                skipNextClick = false;
                return;
            }
            IsDropDownOpen = !IsDropDownOpen;
        }
    }
}
