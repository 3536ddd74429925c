/*
 * Lets the user build a long screenshot by scrolling the content under a fixed screen selection
 * and stitching each newly revealed strip onto a growing bitmap. The constructor lays out the
 * dimmed surround, the preview and the toolbar. The Loaded handler installs a global mouse hook
 * and takes the first capture. Wheel events inside the selection are queued and handled by one
 * background loop, which recaptures the selection, finds where a 10-row strip of the current image
 * reappears, and prepends or appends the new rows. The toolbar handlers hand ShowBitmap to the
 * clipboard, to BeforeSaved or to FrmCapture.SaveCapture, and then raise CloseLongCut.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolidBrush = System.Drawing.SolidBrush;

namespace ScreenCaptureTool
{
    /// <summary>
    /// LongCutControl.xaml 的交互逻辑
    /// </summary>
    public partial class LongCutControl : UserControl, IDisposable
    {
        /// <summary>
        /// Raised with false on right click and with true after OK, Close or a finished save, so
        /// the host can tear the control down.
        /// </summary>
        public event Action<bool> CloseLongCut;
        public event Action<CallParms, Bitmap> BeforeSaved;

        readonly MouseHook m_MHook;
        /// <summary>
        /// Selection in logical screen coordinates; every capture and every hit test of hook events
        /// uses it.
        /// </summary>
        readonly Rectangle selectRect;
        readonly double showMarginLeft;
        /// <summary>
        /// 0 puts the preview right of the selection, 1 puts it left, 2 puts it inside the
        /// selection's right edge, where it overlaps the captured area.
        /// </summary>
        readonly int showLocation = 0;
        /// <summary>
        /// The stitched image so far. It is replaced, not edited, on each merge; the old instance
        /// is disposed after the new one is built.
        /// </summary>
        Bitmap ShowBitmap;
        /// <summary>
        /// Stays null until the first hook event inside the selection, which also starts the single
        /// worker loop that drains it.
        /// </summary>
        ConcurrentQueue<int> mouseWheelQueue;
        /// <summary>
        /// Running sum of wheel values, used only to spot steps that reverse the current scroll
        /// direction.
        /// </summary>
        int mouseWheelOffset = 0;
        /// <summary>
        /// Consecutive captures that found no new rows; above 10 it resets and shows the hint.
        /// </summary>
        int invalidCount = 0;
        /// <summary>
        /// Loop flag for the background worker; Dispose clears it to end the loop.
        /// </summary>
        bool refreshShowPicture = false;
        readonly CallParms _CallParms;
        /// <summary>
        /// Ratio of physical desktop width to the width from Screen.PrimaryScreen.Bounds, e.g. 3840
        /// / 1920 = 2.0; it maps logical selection coordinates to the pixels CopyFromScreen reads.
        /// </summary>
        readonly float f_Scale;

        public LongCutControl(CallParms callParms, Rectangle _selectRect)
        {
            InitializeComponent();
            m_MHook = new MouseHook();

            selectRect = _selectRect;
            DebugConsoleWriteLine($"selectRect:{selectRect.X},{selectRect.Y},{selectRect.Width},{selectRect.Height}");

            _CallParms = callParms;

            var hDC = Win32.GetDC(Win32.GetDesktopWindow());

            // GetDeviceCaps index for the desktop's physical horizontal resolution, which is
            // unaffected by DPI scaling.
            int DESKTOPHORZRES = 118;

            int physicalWidth = Win32.GetDeviceCaps(hDC.ToInt32(), DESKTOPHORZRES);

            f_Scale = (float)physicalWidth / System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;

            this.Loaded += LongCutControl_Loaded;

            double border_left = 2;
            double border_top = 2;
            double border_right = 2;
            double border_bottom = 2;
            // Each side gets a 2-pixel border unless the selection lies within 2 pixels of that
            // screen edge, so the border never runs off screen.
            if (selectRect.X < 2)
            {
                border_left = 0;
            }
            if (selectRect.Y < 2)
            {
                border_top = 0;
            }
            int screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            if (screenWidth - selectRect.X - selectRect.Width < 2)
            {
                border_right = 0;
            }
            int screenHeught = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            if (screenHeught - selectRect.Y - selectRect.Height < 2)
            {
                border_bottom = 0;
            }
            SelectRectBorder.BorderThickness = new Thickness(border_left, border_top, border_right, border_bottom);

            // The four background panels tile the screen around the selection, and the border's
            // thickness is subtracted so that the panels meet the border instead of overlapping
            // it.
            TopBack.Height = selectRect.Y - border_top;
            LeftBack.Width = selectRect.X - border_left;
            LeftBack.Height = selectRect.Height + border_top + border_bottom;
            LeftBack.Margin = new Thickness(0, selectRect.Y - border_top, 0, 0);
            BottomBack.Margin = new Thickness(0, selectRect.Y + selectRect.Height + border_bottom, 0, 0);
            RightBack.Height = selectRect.Height + border_top + border_bottom;
            RightBack.Margin = new Thickness(selectRect.X + selectRect.Width + border_right, selectRect.Y - border_top, 0, 0);
            SelectRectBorder.Margin = new Thickness(selectRect.X - border_left, selectRect.Y - border_top, 0, 0);
            SelectRect.Height = selectRect.Height;
            SelectRect.Width = selectRect.Width;

            double showMaxWidth;


            // The preview is no wider than the selection and no wider than the border's MaxWidth.
            if (selectRect.Width > ShowPictureBorder.MaxWidth)
            {
                showMaxWidth = ShowPictureBorder.MaxWidth;

            }
            else
            {
                showMaxWidth = selectRect.Width;
            }

            // The preview goes 20 px right of the selection, or left if that does not fit, or
            // inside the selection's right edge if the left also runs off screen. E.g. screen
            // 1920, X 1500, width 400, preview 400: 1920 - 1920 < 400, so left = 1500 - 20 - 400 =
            // 1080, location 1.
            showMarginLeft = selectRect.X + selectRect.Width + 20;
            if (screenWidth - showMarginLeft < showMaxWidth)
            {
                showLocation = 1;
                showMarginLeft = selectRect.X - 20 - showMaxWidth;

                if (showMarginLeft < 0)
                {
                    showLocation = 2;
                    showMarginLeft = selectRect.X + selectRect.Width - 20 - showMaxWidth;
                }
            }

            DebugConsoleWriteLine($"screenWidth:{screenWidth},screenHeight:{screenHeught}");

            // The toolbar goes 5 px below the selection. If that is off screen it goes above. If
            // that leaves it closer to the top than its own height, it goes inside the selection
            // at Y + 5.
            double tooBarTop = selectRect.Y + selectRect.Height + 5;

            if (screenHeught - tooBarTop < ToolBar.Height)
            {
                tooBarTop = selectRect.Y - ToolBar.Height - 5;
                if (tooBarTop < ToolBar.Height)
                {
                    tooBarTop = selectRect.Y + 5;
                }
            }
            // The right margin equals the gap between the selection's right edge and the screen's
            // right edge.
            ToolBar.Margin = new Thickness(0, tooBarTop, screenWidth - selectRect.X - selectRect.Width, 0);
        }

        void LongCutControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The hook is installed before the height check below, so it stays active even when
            // the early return shows the error text.
            m_MHook.SetHook();

            m_MHook.MHookEvent += M_MHook_MHookEvent;

            // The bottom-anchored preview below gets MaxHeight = Bottom - 100, so any smaller
            // value would leave no height for it.
            if (selectRect.Bottom < 100)
            {
                UseError.Text = "图片展示高度不够，无法使用长截图";
                return;
            }
            var screenHeught = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            // Inside the selection the preview is top-aligned 20 px below the selection's top.
            // Elsewhere it is bottom-aligned with its bottom edge level with the selection's
            // bottom.
            if (showLocation == 2)
            {
                ShowPictureBorder.MaxHeight = selectRect.Height - 40;

                ShowPictureBorder.VerticalAlignment = VerticalAlignment.Top;
                ShowPictureBorder.Margin = new Thickness(showMarginLeft, selectRect.Y + 20, 0, 0);
            }
            else
            {
                ShowPictureBorder.MaxHeight = selectRect.Bottom - 100;

                ShowPictureBorder.VerticalAlignment = VerticalAlignment.Bottom;
                ShowPictureBorder.Margin = new Thickness(showMarginLeft, 0, 0, screenHeught - selectRect.Y - selectRect.Height);
            }

            // The first capture becomes the base that every later strip is matched against.
            ShowBitmap = CaptureSelectedRect(selectRect);
            RefreshShowPicture();

            ShowPictureBorder.Visibility = Visibility.Visible;

            SetHintText("", 1500);

            // Brings the window under the selection's top-left corner to the foreground, so the
            // user's wheel turns scroll that window.
            var hwndAtPoint = Win32.WindowFromPoint(selectRect.X+1,selectRect.Y+1);
            if (hwndAtPoint!=IntPtr.Zero)
            {
                Console.WriteLine(hwndAtPoint);
                Win32.SetForegroundWindow(hwndAtPoint);
            }
        }

        /// <summary>
        /// Shows the hint and hides and clears it after timeout ms on a worker thread. Each call
        /// runs its own timer, so an earlier call can hide text set by a later one.
        /// </summary>
        void SetHintText(string hint, int timeout = 2000)
        {
            ShowUseError.Visibility = Visibility.Visible;
            UseError.Text = hint;
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(timeout);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    ShowUseError.Visibility = Visibility.Hidden;
                    UseError.Text = "";
                }));
            });
        }

        Bitmap CaptureSelectedRect(Rectangle rect)
        {
            // The screen is copied at its physical size and drawn down to the selection's size.
            Bitmap fullScreen = new Bitmap(rect.Width, rect.Height);
            // Source rectangle and size are multiplied by f_Scale. E.g. a 400x300 selection at
            // (100,50) with scale 1.5 copies 600x450 from (150,75), then draws it down to 400x300,
            // so the result always has the logical selection size.
            using (var physical = new Bitmap((int)(rect.Width * f_Scale), (int)(rect.Height * f_Scale)))
            {
                using (var g = Graphics.FromImage(physical))
                {
                    g.CopyFromScreen(new System.Drawing.Point((int)(rect.Left * f_Scale), (int)(rect.Top * f_Scale)), new System.Drawing.Point(0, 0), physical.Size);
                }
                using (var g = Graphics.FromImage(fullScreen))
                {
                    g.DrawImage(physical, 0, 0, rect.Width, rect.Height);
                }
            }

            return fullScreen;

        }

        /// <summary>
        /// Encodes ShowBitmap to PNG and decodes it into a WPF image. OnLoad makes decoding finish
        /// inside EndInit, before the stream is disposed. Freeze makes the image read-only.
        /// </summary>
        void RefreshShowPicture()
        {
            var _temp = new BitmapImage();
            using (var _memory = new MemoryStream())
            {
                ShowBitmap.Save(_memory, ImageFormat.Png);
                _temp.BeginInit();
                _temp.StreamSource = _memory;
                _temp.CacheOption = BitmapCacheOption.OnLoad;
                _temp.EndInit();
                _temp.Freeze();

            }
            ShowPicture.Source = _temp;
        }


        /// <summary>
        /// Hook events outside the selection, including its edges' outside, are ignored. Bounds are
        /// inclusive, so X == Right still counts.
        /// </summary>
        void M_MHook_MHookEvent(object sender, MHookEventArgs e)
        {
            if (e.X >= selectRect.Left && e.X <= selectRect.Left + selectRect.Width)
            {
                if (e.Y >= selectRect.Top && e.Y <= selectRect.Top + selectRect.Height)
                {
                    // On the first qualifying event the queue and the one worker loop are created;
                    // later events only enqueue.
                    if (mouseWheelQueue == null)
                    {
                        mouseWheelQueue = new ConcurrentQueue<int>();
                        refreshShowPicture = true;

                        Task.Factory.StartNew(() =>
                        {
                            while (refreshShowPicture)
                            {
                                if (mouseWheelQueue.TryDequeue(out int wheel))
                                {
                                    // A step that shrinks the offset's magnitude counts as backing
                                    // out of the current direction and is not captured. E.g.
                                    // offset 240 after two +120 steps, then -120: 120 < 240, so it
                                    // is skipped; another -120 makes it 0; only the next -120
                                    // triggers a capture.
                                    if (mouseWheelOffset != 0 && Math.Abs(mouseWheelOffset + wheel) < Math.Abs(mouseWheelOffset))
                                    {
                                        mouseWheelOffset = mouseWheelOffset + wheel;
                                        DebugConsoleWriteLine("反向滚动不计算截图：" + mouseWheelOffset);
                                        invalidCount = 0;
                                        continue;
                                    }

                                    mouseWheelOffset = mouseWheelOffset + wheel;
                                    // The pauses give the target window time to repaint the
                                    // scrolled content before the screen is read.
                                    System.Threading.Thread.Sleep(100);
                                    // At location 2 the preview overlaps the selection, so it is
                                    // hidden during capture to keep it out of the new image.
                                    if (showLocation == 2)
                                    {
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            ShowPictureBorder.Visibility = Visibility.Hidden;
                                        }));
                                    }

                                    System.Threading.Thread.Sleep(100);
                                    using var newScreen = CaptureSelectedRect(selectRect);

                                    if (showLocation == 2)
                                    {
                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            ShowPictureBorder.Visibility = Visibility.Visible;
                                        }));
                                    }

                                    if (newScreen.Width == selectRect.Width)
                                    {
                                        var same_width = selectRect.Width;
                                        int same_height = 10;
                                        // Positive wheel values take the upward path, which puts
                                        // new rows above the image. Other values take the downward
                                        // path, which appends below. A 10-row strip is the
                                        // fingerprint searched for.
                                        if (wheel > 0)
                                        {
                                            int sameRow = 0;


                                            ShowBitmap.Save($"ShowBitmap_up.png");
                                            newScreen.Save($"bitmap_up.png");
                                            // Template is the top 10 rows of the current image.
                                            // The first offset i in the new capture where an equal
                                            // strip appears gives sameRow.
                                            using (var unsafeBitmap1 = new ScreenCaptureTool.Models.UnsafeBitmap(ShowBitmap, new Rectangle(0, 0, same_width, same_height), false))
                                            {
                                                for (int i = sameRow; i < selectRect.Height - same_height + 1; i++)
                                                {
                                                    using (var unsafeBitmap2 = new ScreenCaptureTool.Models.UnsafeBitmap(newScreen, new Rectangle(0, i, same_width, same_height), false))
                                                    {
                                                        if (unsafeBitmap1 == unsafeBitmap2)
                                                        {
                                                            DebugConsoleWriteLine($"向上滚动-赋值sameRow:{i}");
                                                            sameRow = i;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            DebugConsoleWriteLine($"向上滚动-sameRow:{sameRow}");
                                            // A match at row 0 or no match both leave sameRow at 0
                                            // and count as a failed attempt. E.g. height 500, old
                                            // top found at row 120: new-capture rows 0-119 are
                                            // prepended.
                                            if (sameRow != 0)
                                            {
                                                Rectangle needRect = new Rectangle(selectRect.X, selectRect.Y, same_width, sameRow);
                                                DebugConsoleWriteLine($"向上滚动-needRect:{needRect.X},{needRect.Y},{needRect.Width},{needRect.Height}");
                                                if (selectRect.Contains(needRect))
                                                {
                                                    DebugConsoleWriteLine("向上滚动合并图片");
                                                    var oldBitmap = ShowBitmap;
                                                    // Passes only the height; CombineImages takes the
                                                    // upward strip from the new capture's top.
                                                    ShowBitmap = CombineImages(ShowBitmap, newScreen, new Rectangle(0, 0, same_width, sameRow), false);
                                                    oldBitmap.Dispose();

                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        RefreshShowPicture();
                                                    }));

                                                    invalidCount = 0;
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                invalidCount += 1;

                                                if (invalidCount > 10)
                                                {
                                                    invalidCount = 0;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        SetHintText("");
                                                    }));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Search starts at the lowest possible strip, Height -
                                            // 10, and moves upward. If nothing matches, sameRow
                                            // keeps that start value and counts as no movement.
                                            int sameRow = selectRect.Height - same_height;

                                            ShowBitmap.Save($"ShowBitmap_down.png");
                                            newScreen.Save($"bitmap_down.png");
                                            // Template is the last 10 rows of the whole stitched
                                            // image, which are the most recently added content.
                                            using (var unsafeBitmap1 = new ScreenCaptureTool.Models.UnsafeBitmap(ShowBitmap, new Rectangle(0, ShowBitmap.Height - same_height, same_width, same_height), false))
                                            {

                                                for (int i = sameRow; i >= 0; i--)
                                                {
                                                    DebugConsoleWriteLine($"向下滚动-即将赋值sameRow:{i}");
                                                    using (var unsafeBitmap2 = new ScreenCaptureTool.Models.UnsafeBitmap(newScreen, new Rectangle(0, i, same_width, same_height), false))
                                                    {
                                                        if (unsafeBitmap1 == unsafeBitmap2)
                                                        {
                                                            DebugConsoleWriteLine($"向下滚动-赋值sameRow:{i}");
                                                            sameRow = i;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            DebugConsoleWriteLine($"向下滚动-sameRow:{sameRow}");
                                            if (sameRow != selectRect.Height - same_height)
                                            {
                                                // startRow is the last row of the matched strip.
                                                // E.g. height 500 with match at 370: startRow = 379,
                                                // and new-capture rows 379-499 (121 rows) are
                                                // appended.
                                                int startRow = sameRow + same_height - 1;
                                                Rectangle needRect = new Rectangle(selectRect.X, selectRect.Y + startRow, same_width, selectRect.Height - startRow);
                                                DebugConsoleWriteLine($"向下滚动-needRect:{needRect.X},{needRect.Y},{needRect.Width},{needRect.Height}");

                                                if (selectRect.Contains(needRect))
                                                {
                                                    DebugConsoleWriteLine("向下滚动合并图片");
                                                    var oldBitmap = ShowBitmap;
                                                    ShowBitmap = CombineImages(ShowBitmap, newScreen, new Rectangle(0, startRow, same_width, newScreen.Height - startRow), true);
                                                    oldBitmap.Dispose();

                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        RefreshShowPicture();
                                                    }));

                                                    invalidCount = 0;
                                                    continue;
                                                }

                                            }
                                            else
                                            {
                                                invalidCount += 1;

                                                if (invalidCount > 10)
                                                {
                                                    invalidCount = 0;
                                                    this.Dispatcher.Invoke(new Action(() =>
                                                    {
                                                        SetHintText("");
                                                    }));
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                        });

                    }

                    // More than five pending wheel steps means captures lag behind the scrolling,
                    // so the hint is shown.
                    if (mouseWheelQueue.Count > 5)
                    {
                        SetHintText("");
                    }
                    if (e.Wheel != 0)
                    {
                        mouseWheelQueue.Enqueue(e.Wheel);
                    }

                }
            }
        }

        void DebugConsoleWriteLine(string msg)
        {
        }

        /// <summary>
        /// The result keeps img1's width, and its height is img1's height plus img2Rect's height.
        /// Down draws img1 first and the img2Rect part of img2 below it. Up copies the top
        /// img2Rect.Height rows of img2 from (0,0), ignoring img2Rect's X and Y, and draws img1
        /// under them.
        /// </summary>
        Bitmap CombineImages(Bitmap img1, Bitmap img2, Rectangle img2Rect, bool down = true)
        {
            int width = img1.Width;
            int height = img1.Height + img2Rect.Height;
            Bitmap combinedImage = new Bitmap(width, height);

            using (Graphics g = Graphics.FromImage(combinedImage))
            {
                SetHighQuality(g);

                if (down)
                {
                    g.DrawImage(img1, new Rectangle(0, 0, width, img1.Height));
                    g.DrawImage(img2, new Rectangle(0, img1.Height, width, img2Rect.Height), img2Rect, GraphicsUnit.Pixel);
                }
                else
                {
                    var topRect = new Rectangle(0, 0, width, img2Rect.Height);
                    g.DrawImage(img2, topRect, topRect, GraphicsUnit.Pixel);
                    g.DrawImage(img1, new Rectangle(0, img2Rect.Height, width, img1.Height));
                }
            }

            return combinedImage;
        }

        void SetHighQuality(Graphics g)
        {
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        }



        /// <summary>
        /// Right button up closes with false, unlike every toolbar path.
        /// </summary>
        void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseLongCut?.Invoke(false);
        }

        /// <summary>
        /// Clearing the flag ends the worker loop at its next check, and the hook is removed so
        /// wheel events stop arriving.
        /// </summary>
        public void Dispose()
        {
            refreshShowPicture = false;
            this.m_MHook.UnLoadHook();
        }

        void OK_Click(object sender, RoutedEventArgs e)
        {

            // A failure in the BeforeSaved handlers or the clipboard is only logged; the control
            // still closes with true.
            try
            {
                BeforeSaved?.Invoke(_CallParms, ShowBitmap);
                System.Windows.Forms.Clipboard.SetImage(ShowBitmap);
            }
            catch (Exception ex)
            {
                LogManager.Error("LongCutControl OK_Click", ex);
            }
            CloseLongCut?.Invoke(true);
        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseLongCut?.Invoke(true);
        }

        void Save_Click(object sender, RoutedEventArgs e)
        {
            // Closing is passed as a callback, so CloseLongCut fires only when SaveCapture invokes
            // it.
            FrmCapture.SaveCapture(_CallParms, ShowBitmap, () => CloseLongCut?.Invoke(true));

        }

    }
}
