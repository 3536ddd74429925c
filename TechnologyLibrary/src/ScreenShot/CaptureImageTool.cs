using System;
using System.Drawing;
using System.Windows.Forms;

namespace TechnologyLibrary.ScreenShot
{
    /// <summary>
    /// Full-screen region capture: shows the screen's picture, the user drags a rectangle with the mouse,
    /// and the dialog closes with OK and <see cref="Image"/> holding the region; Esc or a right click cancels.
    /// </summary>
    public class CaptureImageTool : Form
    {
        private readonly Bitmap screen;
        private Point start;
        private bool selecting;

        /// <summary>The region dragged, in screen-picture coordinates.</summary>
        public Rectangle SelectedRect { get; protected set; }

        /// <summary>The captured region after an OK close.</summary>
        public Image Image { get; protected set; }

        /// <summary>The whole screen's picture the region is taken from.</summary>
        public Bitmap ScreenImage => screen;

        public CaptureImageTool()
        {
            var bounds = Screen.PrimaryScreen.Bounds;
            screen = new Bitmap(bounds.Width, bounds.Height);
            using (var g = Graphics.FromImage(screen))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            TopMost = true;
            ShowInTaskbar = false;
            KeyPreview = true;
            Cursor = Cursors.Cross;
            DoubleBuffered = true;
        }

        /// <summary>Selection finished: by default the region becomes the Image and the dialog closes with OK.</summary>
        protected virtual void OnRegionSelected(Rectangle rect)
        {
            Image = screen.Clone(rect, screen.PixelFormat);
            DialogResult = DialogResult.OK;
        }

        /// <summary>Esc or a right click: by default the dialog closes with Cancel.</summary>
        protected virtual void OnCanceled()
        {
            DialogResult = DialogResult.Cancel;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                OnCanceled();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                OnCanceled();
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                selecting = true;
                start = e.Location;
                SelectedRect = Rectangle.Empty;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (selecting)
            {
                SelectedRect = Rectangle.Intersect(new Rectangle(Math.Min(start.X, e.X), Math.Min(start.Y, e.Y),
                    Math.Abs(e.X - start.X), Math.Abs(e.Y - start.Y)), new Rectangle(Point.Empty, screen.Size));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (selecting && e.Button == MouseButtons.Left)
            {
                selecting = false;
                if (SelectedRect.Width > 0 && SelectedRect.Height > 0)
                {
                    OnRegionSelected(SelectedRect);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawImage(screen, Point.Empty);
            using (var shade = new SolidBrush(Color.FromArgb(100, Color.Black)))
            {
                var outside = new Region(new Rectangle(Point.Empty, screen.Size));
                outside.Exclude(SelectedRect);
                e.Graphics.FillRegion(shade, outside);
            }
            if (SelectedRect.Width > 0 && SelectedRect.Height > 0)
            {
                e.Graphics.DrawRectangle(Pens.DeepSkyBlue, SelectedRect);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                screen.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
