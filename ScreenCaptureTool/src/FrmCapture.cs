using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ScreenCaptureTool.UserControls;
using TechnologyLibrary.ScreenShot;

namespace ScreenCaptureTool
{
    /// <summary>
    /// 截图窗体：全屏显示屏幕画面，鼠标拖出区域（CaptureImageTool 的区域选择）后在区域旁显示工具条：
    /// 长截图、钉图、取消、保存、完成（复制到剪切板）。Esc 或右键取消。
    /// </summary>
    public class FrmCapture : CaptureImageTool
    {
        private readonly CallParms _CallParms;
        private readonly PanelEx toolBar;

        public FrmCapture(CallParms callParms)
        {
            _CallParms = callParms;
            toolBar = new PanelEx
            {
                BorderColor = Color.FromArgb(229, 229, 229),
                BorderSize = 1,
                BackColor = Color.White,
                Cursor = Cursors.Default,
                Size = new Size(5 * 52 + 4, 32),
                Visible = false
            };
            AddButton("长截图", LongCut_Click);
            AddButton("钉图", Peg_Click);
            AddButton("取消", (s, e) => Close());
            AddButton("保存", Save_Click);
            AddButton("完成", Finish_Click);
            Controls.Add(toolBar);
        }

        private void AddButton(string text, EventHandler click)
        {
            var button = new Button
            {
                Text = text,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(50, 26),
                Location = new Point(3 + toolBar.Controls.Count * 52, 3),
                TabStop = false
            };
            button.Click += click;
            toolBar.Controls.Add(button);
        }

        protected override void OnCanceled()
        {
            Close();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            toolBar.Visible = false;
            base.OnMouseDown(e);
        }

        protected override void OnRegionSelected(Rectangle rect)
        {
            Image?.Dispose();
            Image = ScreenImage.Clone(rect, ScreenImage.PixelFormat);

            // 工具条放在选区右下方，下方放不下放到上方，仍放不下放到选区内
            int left = Math.Max(0, rect.Right - toolBar.Width);
            int top = rect.Bottom + 5;
            if (top + toolBar.Height > ClientSize.Height)
            {
                top = rect.Top - toolBar.Height - 5;
                if (top < 0)
                {
                    top = rect.Top + 5;
                }
            }
            toolBar.Location = new Point(left, top);
            toolBar.Visible = true;
        }

        private void Save_Click(object sender, EventArgs e)
        {
            SaveCapture(_CallParms, (Bitmap)Image, Close);
        }

        private void Finish_Click(object sender, EventArgs e)
        {
            try
            {
                //实际尺寸截图复制到剪切板
                Clipboard.SetImage(Image);
            }
            catch (Exception ex)
            {
                LogManager.Error("FrmCapture Finish_Click", ex);
            }
            Close();
        }

        private void Peg_Click(object sender, EventArgs e)
        {
            var rect = SelectedRect;
            var peg = new PegImageBox(_CallParms, Image, rect.Left, rect.Top);
            var frmPeg = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                ShowInTaskbar = false,
                TopMost = true,
                Location = rect.Location,
                ClientSize = peg.Size
            };
            frmPeg.Controls.Add(peg);
            // 钉图关闭后程序结束
            frmPeg.FormClosed += (s, args) => Close();
            Hide();
            frmPeg.Show();
        }

        private void LongCut_Click(object sender, EventArgs e)
        {
            // 长截图要截取实时屏幕，先隐藏本窗体
            Hide();
            try
            {
                ShowLongCut(SelectedRect);
            }
            catch (Exception ex)
            {
                LogManager.Error("长截图启动失败", ex);
                Show();
            }
        }

        /// <summary>
        /// LongCutControl 按屏幕坐标布局，选区内透明：放进全屏、透明、置顶的 WPF 窗口，
        /// 选区内的鼠标滚轮落到下面的窗口上。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowLongCut(Rectangle rect)
        {
            var bounds = Screen.PrimaryScreen.Bounds;
            var longCut = new LongCutControl(_CallParms, rect);
            var window = new System.Windows.Window
            {
                WindowStyle = System.Windows.WindowStyle.None,
                AllowsTransparency = true,
                Background = System.Windows.Media.Brushes.Transparent,
                ResizeMode = System.Windows.ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Left = bounds.Left,
                Top = bounds.Top,
                Width = bounds.Width,
                Height = bounds.Height,
                Content = longCut
            };
            // true：保存/完成/取消，结束截图；false：右键，回到区域选择
            longCut.CloseLongCut += closeAll =>
            {
                longCut.Dispose();
                window.Close();
                if (closeAll)
                {
                    Close();
                }
                else
                {
                    Show();
                }
            };
            window.Show();
        }

        /// <summary>
        /// 保存截图：文件名取 CaptureName（TimeCaptureName 时加上时间），使用自定义路径时直接存到 CustomSavePath，
        /// 否则弹出另存为对话框；图上在 MarkLocation 处加文字水印和时间水印。保存成功后调用 onDone。
        /// </summary>
        public static void SaveCapture(CallParms callParms, Bitmap image, Action onDone)
        {
            try
            {
                var nameParts = new List<string>();
                if (!string.IsNullOrWhiteSpace(callParms.CaptureName))
                {
                    nameParts.Add(callParms.CaptureName);
                }
                if (callParms.TimeCaptureName || nameParts.Count == 0)
                {
                    nameParts.Add(DateTime.Now.ToString("yyyyMMddHHmmss"));
                }
                string fileName = string.Join("_", nameParts) + ".png";

                string file;
                if (callParms.UsedCustomSavePath && !string.IsNullOrWhiteSpace(callParms.CustomSavePath))
                {
                    Directory.CreateDirectory(callParms.CustomSavePath);
                    file = Path.Combine(callParms.CustomSavePath, fileName);
                }
                else
                {
                    using (var dialog = new SaveFileDialog
                    {
                        FileName = fileName,
                        Filter = "PNG图片|*.png",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    })
                    {
                        if (dialog.ShowDialog() != DialogResult.OK)
                        {
                            return;
                        }
                        file = dialog.FileName;
                    }
                }

                using (var bitmap = new Bitmap(image))
                {
                    DrawWaterMark(callParms, bitmap);
                    bitmap.Save(file, ImageFormat.Png);
                }
                LogManager.Info("截图已保存：" + file);
            }
            catch (Exception ex)
            {
                LogManager.Error("保存截图失败", ex);
                MessageBox.Show("保存截图失败：" + ex.Message);
                return;
            }
            onDone?.Invoke();
        }

        private static void DrawWaterMark(CallParms callParms, Bitmap bitmap)
        {
            var lines = new List<string>();
            if (!string.IsNullOrEmpty(callParms.WaterMark))
            {
                lines.Add(callParms.WaterMark);
            }
            if (callParms.TimeWaterMark)
            {
                lines.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (lines.Count == 0)
            {
                return;
            }
            string text = string.Join("\n", lines);
            const float margin = 10;

            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font("微软雅黑", 12f))
            using (var brush = new SolidBrush(Color.FromArgb(160, Color.Gray)))
            {
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                SizeF size = g.MeasureString(text, font);
                float left = margin, top = margin;
                float right = bitmap.Width - size.Width - margin, bottom = bitmap.Height - size.Height - margin;
                switch (callParms.MarkLocation)
                {
                    case WaterMarkLocation.BottomRight: left = right; top = bottom; break;
                    case WaterMarkLocation.BottomLeft: top = bottom; break;
                    case WaterMarkLocation.TopRight: left = right; break;
                    case WaterMarkLocation.Center:
                        left = (bitmap.Width - size.Width) / 2;
                        top = (bitmap.Height - size.Height) / 2;
                        break;
                }
                g.DrawString(text, font, brush, left, top);
            }
        }
    }
}
