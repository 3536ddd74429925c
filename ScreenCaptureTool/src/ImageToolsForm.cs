using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScreenCaptureTool
{
    /// <summary>
    /// 钉图下方的工具条：保存、关闭、完成
    /// </summary>
    public class ImageToolsForm : Form
    {
        public event EventHandler SaveClick;
        public event EventHandler CloseClick;
        public event EventHandler FinishClick;

        public ImageToolsForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.White;
            AddButton("保存", (s, e) => SaveClick?.Invoke(this, e));
            AddButton("关闭", (s, e) => CloseClick?.Invoke(this, e));
            AddButton("完成", (s, e) => FinishClick?.Invoke(this, e));
        }

        void AddButton(string text, EventHandler click)
        {
            var button = new Button
            {
                Text = text,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(40, 24),
                Location = new Point(2 + Controls.Count * 41, 2),
                TabStop = false
            };
            button.Click += click;
            Controls.Add(button);
        }
    }
}
