/*
 * Shows a captured image pinned on screen in a PictureBox sized to fit the image and border.
 * Dragging with the left mouse button moves the parent form, and a small tool form stays just
 * below the control's bottom-right corner. A global mouse hook, set on Load, shows the tool form
 * only while the cursor is over the control's area or the tool form itself. Finish (also reached
 * by double-click) raises BeforeSaved and then copies the image to the clipboard, Save hands off
 * to FrmCapture.SaveCapture, and Close or Escape just closes. Each of these paths ends in OnClose,
 * and closing the tool form unloads the hook.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScreenCaptureTool
{
    public partial class PegImageBox : UserControl
    {
        /// <summary>
        /// Raised only on the Finish path, before the clipboard copy, with the constructor's
        /// CallParms and the image currently shown.
        /// </summary>
        public event Action<CallParms, Image> BeforeSaved;

        /// <summary>
        /// Drag state: set by a left-button press and cleared by any button release. The two
        /// offsets are the press point in pegImg coordinates.
        /// </summary>
        private bool isImageMouseDown;
        private int mouseDownLeft;
        private int mouseDownTop;
        private readonly ImageToolsForm toolsForm;
        private readonly MouseHook m_MHook;
        private readonly string PegName;
        private readonly CallParms _CallParms;

        public PegImageBox(CallParms callParms, Image img, int left, int top, string name = null)
        {
            InitializeComponent();
            m_MHook = new MouseHook();
            _CallParms = callParms;
            PegName = name;

            // Each dimension adds the border on both sides, so a 200-pixel-wide image with
            // BorderSize 1 gives a width of 202. The left and top panels then inset the image by
            // exactly one border.
            this.Width = img.Width + this.panelEx1.BorderSize * 2;
            this.Height = img.Height + this.panelEx1.BorderSize * 2;
            this.pnl_LeftBorder.Width = this.panelEx1.BorderSize;
            this.pnl_TopBorder.Height = this.panelEx1.BorderSize;

            pegImg.Image = img;

            this.toolsForm = new ImageToolsForm
            {
                Height = 0,
                Width = 0,
                Visible = false
            };

            this.toolsForm.SaveClick += tBtn_Save_Click;
            this.toolsForm.CloseClick += tBtn_Close_Click;
            this.toolsForm.FinishClick += tBtn_Finish_Click;

            toolsForm.Show();
            // The tool form is 125 wide and sits at Width - 130, so its right edge is 5 pixels
            // inside the control's right edge. It hangs from the bottom edge.
            toolsForm.Left = left + (this.Width - 130);
            toolsForm.Top = top + this.Height;
            toolsForm.Width = 125;
            toolsForm.Height = 28;

            // OnClose closes this form, so this is where the global hook gets released.
            toolsForm.FormClosing += (s, e) =>
            {
                m_MHook.UnLoadHook();
            };
        }

        /// <summary>
        /// Assumes the parent is a Form. Both windows are hidden before either is closed.
        /// </summary>
        private void OnClose()
        {
            toolsForm.Hide();
            var frmPeg = this.Parent as Form;
            frmPeg.Hide();
            toolsForm.Close();
            frmPeg.Close();
        }

        private void tBtn_Finish_Click(object sender, EventArgs e)
        {
            try
            {
                var image = this.pegImg.Image;

                // Subscribers run before the clipboard copy. An exception from either is logged,
                // and the control closes regardless.
                this.BeforeSaved?.Invoke(_CallParms, image);

                //实际尺寸截图复制到剪切板
                Clipboard.SetImage(image);
            }
            catch (Exception ex)
            {
                LogManager.Error("PegImageBox tBtn_Finish_Click", ex);
            }
            OnClose();
        }

        private void tBtn_Close_Click(object sender, EventArgs e)
        {
            OnClose();
        }

        private void tBtn_Save_Click(object sender, EventArgs e)
        {
            // OnClose is passed as the callback, so whether and when the control closes depends on
            // SaveCapture.
            FrmCapture.SaveCapture(_CallParms, this.pegImg.Image as Bitmap, OnClose);
        }

        private void PegImg_MouseMove(object sender, MouseEventArgs e)
        {
            if (isImageMouseDown)
            {
                // Moving the form by the cursor's distance from the press point keeps that point
                // under the cursor. The tool form then follows with the same offset the
                // constructor used.
                int moveLen_Left = e.X - mouseDownLeft;
                int moveLen_Top = e.Y - mouseDownTop;
                this.Parent.Left = this.Parent.Left + moveLen_Left;
                this.Parent.Top = this.Parent.Top + moveLen_Top;
                toolsForm.Left = this.Parent.Left + (this.Width - 130);
                toolsForm.Top = this.Parent.Top + this.Height;
            }
        }

        private void PegImg_MouseUp(object sender, MouseEventArgs e)
        {
            isImageMouseDown = false;
        }

        private void PegImg_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isImageMouseDown = true;
                mouseDownLeft = e.X;
                mouseDownTop = e.Y;
            }
        }

        private void PegImg_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        private void PegImg_MouseEnter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.SizeAll;
        }

        private void PegImageBox_Load(object sender, EventArgs e)
        {
            m_MHook.SetHook();
            m_MHook.MHookEvent += new MouseHook.MHookEventHandler(M_MHook_MHookEvent);
        }

        private void M_MHook_MHookEvent(object sender, MHookEventArgs e)
        {
            // Screen-coordinate hit test with inclusive edges. It checks the parent's position
            // with this control's size, or else the tool form's rectangle.
            if ((e.X >= this.Parent.Left && e.X <= this.Parent.Left + this.Width && e.Y >= this.Parent.Top && e.Y <= this.Parent.Top + this.Height) ||
                (e.X >= toolsForm.Left && e.X <= toolsForm.Left + toolsForm.Width && e.Y >= toolsForm.Top && e.Y <= toolsForm.Top + toolsForm.Height))
            {
                toolsForm.Visible = true;
            }
            else
            {
                toolsForm.Visible = false;
            }
        }

        private void pegImg_DoubleClick(object sender, EventArgs e)
        {
            this.tBtn_Finish_Click(sender, e);
        }

        private void PegImageBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.OnClose();
            }
        }

    }
}
