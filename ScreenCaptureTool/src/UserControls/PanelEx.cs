using System.Drawing;
using System.Windows.Forms;

namespace ScreenCaptureTool.UserControls
{
    /// <summary>
    /// 带边框的面板：边框颜色和宽度可设
    /// </summary>
    public class PanelEx : Panel
    {
        public Color BorderColor { get; set; } = Color.Gray;

        public int BorderSize { get; set; } = 1;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle,
                BorderColor, BorderSize, ButtonBorderStyle.Solid,
                BorderColor, BorderSize, ButtonBorderStyle.Solid,
                BorderColor, BorderSize, ButtonBorderStyle.Solid,
                BorderColor, BorderSize, ButtonBorderStyle.Solid);
        }
    }
}
