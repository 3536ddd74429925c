/*
 * Manages one full-window overlay over the active main window: a modeless overlay that can host a
 * control, a modal variant, or a clipped overlay with a separate child dialog on top. All state is
 * static. _isshow records what is open: 0 for nothing, 1 for the modeless overlay from ShowMask or
 * ShowMaskAndChildDialog, 2 for the modal one from ShowMaskDialog. Every Show method except
 * ShowOnMaskDialog does nothing while it is non-zero, and CloseMask tears down either state and
 * resets it to 0. FollowTabID ties a modeless overlay to a tab, so HideMask and ReShowMask can
 * hide it when that tab is left and show it again on return.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Browser.BrowserUI.Converters;
using Browser.Utils.SysCommon;

namespace Browser.BrowserUI.Controls.HintUI
{
    public static class MaskHelper
    {
        /// <summary>
        /// Window for state 1; it also owns ChildDialog when one is shown.
        /// </summary>
        static MaskWin Mask = null;
        static MaskWin MaskDialog = null;
        static EmptyWindow ChildDialog = null;
        static double ShadowWidth = 0;
        static int _isshow = 0;
        public static int IsShow {
            get {
                return _isshow;
            }
        }

        static string FollowTabID; //随谁蒙层,浏览器菜单为null

        /// <summary>
        /// Ignored while any overlay is open; ShowResetMask closes the current one first and then
        /// shows the new one.
        /// </summary>
        public static void ShowMask(Control control = null, Brush maskBackgroud = null, double maskOpactity = 0.5)
        {
            if (IsShow != 0)
                return;
            Mask = new MaskWin();
            ShowInit(Mask, control, maskBackgroud, maskOpactity);
            _isshow = 1;
            Mask.Show();     
        }
        public static void ShowResetMask(Control control = null, Brush maskBackgroud = null, double maskOpactity = 0.5)
        {
            if (IsShow != 0)
            {
                CloseMask();
            }
            ShowMask(control, maskBackgroud, maskOpactity);
        }
        public static void ShowMaskDialog(Control control = null, Brush maskBackgroud = null, double maskOpactity = 0.5)
        {
            if (IsShow != 0)
                return;
            MaskDialog = new MaskWin();
            ShowInit(MaskDialog, control, maskBackgroud, maskOpactity);
            _isshow = 2;
            // _isshow is set before ShowDialog because ShowDialog blocks until the window closes,
            // so code running inside the dialog already sees state 2 and can call CloseMask.
            MaskDialog.ShowDialog();
        }
        public static void SetMaskFollowTabID(string id)
        {
            FollowTabID = id;
        }
        public static void HideMask()
        {
            // Only a tab-bound overlay is hidden; an overlay with no FollowTabID stays visible on
            // tab switches.
            if (Mask != null && !string.IsNullOrWhiteSpace(FollowTabID))
            {
                LogManager.Info($"页签切走，隐藏蒙层");
                Mask.Hide();
            } 
        }
        public static void ReShowMask(string followTabID)
        {
            if (Mask != null)
            {
                // Returning to the bound tab shows the overlay again; any other tab keeps it
                // hidden.
                if (FollowTabID == followTabID)
                {
                    LogManager.Info($"页签切回，重新显示蒙层");
                    Mask.Show();
                }
                else
                {
                    HideMask();
                }
            }
        }
        public static void ShowMaskAndChildDialog(Window owner, Control control = null, double shadowWidth = 0, Brush maskBackgroud = null, double maskOpactity = 0.5)
        {
            if (IsShow != 0)
                return;
            ShadowWidth = shadowWidth;
            Mask = new MaskWin();
            ChildDialog = new EmptyWindow();
            //剪裁区域绑定
            MultiBinding myMultiBinding = new MultiBinding();
            Binding binding_width = new Binding("ActualWidth");
            binding_width.Source = control;
            Binding binding_height = new Binding("ActualHeight");
            binding_height.Source = control;
            Binding binding_cornerradius = new Binding("CornerRadius");
            binding_cornerradius.Source = control.DataContext;
            Binding binding_left = new Binding("Left");
            binding_left.Source = owner;
            Binding binding_top = new Binding("Top");
            binding_top.Source = owner;
            myMultiBinding.Bindings.Add(binding_width);
            myMultiBinding.Bindings.Add(binding_height);
            myMultiBinding.Bindings.Add(binding_cornerradius);
            myMultiBinding.Bindings.Add(binding_left);
            myMultiBinding.Bindings.Add(binding_top);
            myMultiBinding.Converter = new ClipPathFigureConverter();
            myMultiBinding.ConverterParameter = ChildDialog;
            Mask.MaskBackGrid.SetBinding(Canvas.ClipProperty, myMultiBinding);
            if (maskBackgroud != null)
            {
                Mask.MaskBack.Background = maskBackgroud;   
                Mask.MaskBack.Opacity = maskOpactity;
            }
            Mask.WindowStartupLocation = WindowStartupLocation.Manual;
            Mask.Width = BrowserData.ActiveMainWindow.ActualWidth;
            Mask.Height = BrowserData.ActiveMainWindow.ActualHeight;
            // When maximized, the overlay sits at 0,0 and is 16 smaller in each direction, e.g. an
            // ActualWidth of 1000 gives 984; otherwise it is placed at the main window's top-left
            // in screen coordinates.
            if (BrowserData.ActiveMainWindow.WindowState == WindowState.Maximized)
            {
                Mask.Left = 0; 
                Mask.Top = 0;
                Mask.Width -= 16;
                Mask.Height -= 16;
            }
            else
            {
                Point p = BrowserData.ActiveMainWindow.PointToScreen(new Point(0, 0));
                Mask.Left = p.X;
                Mask.Top = p.Y;
            }         
            _isshow = 1;
            Mask.Owner = owner;
            // The overlay is shown fully transparent and gets its opacity only after the child
            // dialog is shown, so the dimming appears together with the dialog; maskOpactity is
            // applied even when no brush was given.
            Mask.MaskBack.Opacity = 0; //隐藏蒙层
            Mask.Show();
            ChildDialog.Owner = Mask;
            ChildDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            ChildDialog.Width = control.Width;
            ChildDialog.Height = control.Height;
            Point p1 = owner.PointToScreen(new Point(0, 0));
            // The child dialog is offset from the owner's top-left by shadowWidth on both axes.
            ChildDialog.Left = p1.X + ShadowWidth;
            ChildDialog.Top = p1.Y + ShadowWidth;
            ChildDialog.Show(control, control.Width, control.Height);
            Mask.MaskBack.Opacity = maskOpactity; //显示蒙层
        }
        /// <summary>
        /// Neither checks nor sets _isshow, so CloseMask does not close this overlay; the hosted
        /// control's CloseClick is the way out.
        /// </summary>
        public static void ShowOnMaskDialog(CloseUserControl control)
        {
            MaskWin Win = new MaskWin();
            ShowInit(Win);
            // The content window is created once the overlay has loaded, with the overlay as its
            // owner; it is borderless and transparent, sized to the control.
            Win.Loaded += (s, ea) => {
                Window setWin = new Window()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ResizeMode = ResizeMode.NoResize,
                    Title = "",
                    Background = Brushes.Transparent,
                    WindowStyle = System.Windows.WindowStyle.None,
                    AllowsTransparency = true,
                    Owner = Win,
                };
                control.CloseClick = () => {
                    // The overlay is activated before the content window closes, and closing the
                    // overlay ends the blocking ShowDialog below.
                    Win.Activate();
                    setWin.Close();
                    Win.Close();
                };
                setWin.Width = control.Width;
                setWin.Height = control.Height;
                setWin.Content = control;
                setWin.Show();
            };
            Win.ShowDialog();
        }
        /// <summary>
        /// Background and opacity change only when a brush is given. The window gets the same size
        /// and position rule as ShowMaskAndChildDialog, and the active main window becomes its
        /// owner.
        /// </summary>
        static void ShowInit(MaskWin maskWin, Control control = null, Brush maskBackgroud = null, double maskOpactity = 0.5)
        {            
            if (maskBackgroud != null)
            {
                maskWin.MaskBack.Background = maskBackgroud;
                maskWin.MaskBack.Opacity = maskOpactity;
            }
            if (control != null)
            {
                maskWin.MaskContainer.Children.Add(control);
            }
            maskWin.WindowStartupLocation = WindowStartupLocation.Manual;
            maskWin.Width = BrowserData.ActiveMainWindow.ActualWidth;
            maskWin.Height = BrowserData.ActiveMainWindow.ActualHeight;
            if (BrowserData.ActiveMainWindow.WindowState == WindowState.Maximized)
            {
                maskWin.Left = 0;
                maskWin.Top = 0;
                maskWin.Width -= 16;
                maskWin.Height -= 16;
            }
            else
            {
                Point p = BrowserData.ActiveMainWindow.PointToScreen(new Point(0, 0));
                maskWin.Left = p.X;
                maskWin.Top = p.Y;
            }
            maskWin.Owner = BrowserData.ActiveMainWindow;
        }
        public static void CloseMask()
        {
            // The tab binding is dropped on every call, even when nothing is shown.
            FollowTabID = null;
            if (_isshow == 1)
            {
                if (ChildDialog != null)
                {
                    Mask?.Activate();
                    ChildDialog?.Close();
                }
                Mask.Close();
                // Clearing the container detaches the hosted control; a WPF element can have only
                // one parent, so it could not otherwise be added to a later overlay.
                Mask.MaskContainer.Children.Clear();
                Mask = null;
                ChildDialog = null;
                
                BrowserData.ActiveMainWindow?.Activate();
            }
            if (_isshow == 2)
            {
                MaskDialog.Close();
                MaskDialog.MaskContainer.Children.Clear();
                MaskDialog = null;
                
                BrowserData.ActiveMainWindow?.Activate();
            }
            _isshow = 0;
        }
        public static void ChangeMaskDialogContent(Control control)
        {
            if (MaskDialog != null)
            {
                // Only the modal overlay's content is swapped; with no modal overlay open the call
                // does nothing.
                MaskDialog.MaskContainer.Children.Clear();
                MaskDialog.MaskContainer.Children.Add(control);
            }
        }
    }
}
